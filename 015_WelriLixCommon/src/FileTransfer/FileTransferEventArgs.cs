using System;

namespace WelriLix.Common.FileTransfer
{
    /// <summary>
    /// 接收方绑定端口完成
    /// </summary>
    public delegate void FileReceiveBindCompletedHandel(Object sender, FileReceiveBindEventArgs arg);

    /// <summary>
    /// 握手结果
    /// </summary>
    public class HandShakeEventArgs : EventArgs
    {
        public HandShakeStatus HandShakeStatus { get; set; }
    }

    /// <summary>
    /// 开始发送文件
    /// </summary>
    public class FileStartSendEventArgs : EventArgs
    {
    }

    /// <summary>
    /// 文件传输进度
    /// </summary>
    public class FileTransferProgressEventArgs : EventArgs
    {
        /// <summary>
        /// 进度百分比
        /// </summary>
        public double Percent { get; set; }

        /// <summary>
        /// 速度，如 "12.00 Kb/s"
        /// </summary>
        public string Speed { get; set; }

        /// <summary>
        /// 已传输大小，如 "1.20 M"
        /// </summary>
        public string TransferSizeStr { get; set; }
    }

    /// <summary>
    /// 文件传输完成
    /// </summary>
    public class FileTransferCompletedEventArgs : EventArgs
    {
        public FileTransferCompletedStatus Status { get; set; }

        /// <summary>
        /// 是否已开始发送
        /// </summary>
        public bool IsStartSend { get; set; }

        /// <summary>
        /// 是否在线发送
        /// </summary>
        public bool IsOnlineSend { get; set; }

        /// <summary>
        /// 完成时间
        /// </summary>
        public DateTime Time { get; set; }
    }

    /// <summary>
    /// 接收方绑定端口结果
    /// </summary>
    public class FileReceiveBindEventArgs : EventArgs
    {
        public FileReceiveBindStatus Status { get; set; }
    }
}
