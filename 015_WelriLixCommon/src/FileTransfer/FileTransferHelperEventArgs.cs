using System;

namespace WelriLix.Common.FileTransfer
{
    /// <summary>
    /// Raised by IFileSendHelper.HandshakeCompleted; HandShakeStatus tells the handler whether to
    /// continue (Success) or drop the peer (Error, NoResponse). The other delegates here follow the
    /// same sender-plus-args shape, so handlers can be shared across send and receive helpers. The
    /// enums are byte-sized, so each status fits in one wire byte and new values must stay within 0
    /// to 255.
    /// </summary>
    public delegate void HandshakeCompletedHandel(Object sender, HandShakeEventArgs arg);
    /// <summary>
    /// 开始发送文件
    /// </summary>
    public delegate void FileStartSendHandel(Object sender, FileStartSendEventArgs arg);
    /// <summary>
    /// 文件传输进度
    /// </summary>
    public delegate void FileTransferProgressHandel(Object sender, FileTransferProgressEventArgs arg);
    /// <summary>
    /// 文件传输完成
    /// </summary>
    public delegate void FileTransferCompletedHandel(Object sender, FileTransferCompletedEventArgs arg);

    /// <summary>
    /// 连接状态
    /// </summary>
    public enum HandShakeStatus : byte
    {
        /// <summary>
        /// 连接成功
        /// </summary>
        Success=0x0,
        /// <summary>
        /// 连接错误
        /// </summary>
        Error=0x1,
        /// <summary>
        /// 长时间无响应
        /// </summary>
        NoResponse=0x2,
    }
    /// <summary>
    /// 绑定状态枚举
    /// </summary>
    public enum FileReceiveBindStatus : byte
    {
        /// <summary>
        /// 绑定成功
        /// </summary>
        Success=0x0,
        /// <summary>
        /// 启动服务出错
        /// </summary>
        StartError = 0x1,
        /// <summary>
        /// 超时
        /// </summary>
        TimeOut = 0x2,
    }

    /// <summary>
    /// 数据传输特定完成状态枚举
    /// </summary>
    public enum FileTransferCompletedStatus : byte
    {
        /// <summary>
        /// 传输成功
        /// </summary>
        Success = 0x0,
        /// <summary>
        /// 发送方发送数据异常
        /// </summary>
        Error = 0x1,
        /// <summary>
        /// 发送方取消发送
        /// </summary>
        CancelSend = 0x2,
        /// <summary>
        /// 接受方取消接收
        /// </summary>
        CancelReceive = 0x3,
        /// <summary>
        /// 接受方IO异常
        /// </summary>
        IoException = 0x4,
        /// <summary>
        /// 对方离线
        /// </summary>
        HandOffline = 0x5,
        /// <summary>
        /// 超时（离线上传失败）
        /// </summary>
        TimeOut = 0x6,
    }
}
