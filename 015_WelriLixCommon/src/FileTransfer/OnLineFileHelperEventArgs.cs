using System;
using WelriLix.Common.FileTransfer;

namespace WelriLix.Common.FileTransfer
{
    /// <summary>
    /// 在线文件接受方法
    /// </summary>
    public interface IFileReceiveHelper : IFileTransferHelper
    {
        /// <summary>
        /// 文件绑定完成
        /// </summary>
        event FileReceiveBindCompletedHandel FileReceiveBindCompleted;
        /// <summary>
        /// 绑定端口
        /// </summary>
        /// <param name="address">远程服务器IP地址</param>
        /// <param name="port">远程服务器端口</param>
        /// <param name="maxTimeout">最大超时时间，2分钟没有连接成功，就中断，中毫秒为单位</param>
        Boolean Bind(String address, Int32 port, Int32 maxTimeout);
        /// <summary>
        /// 获取验证Key
        /// </summary>
        String GetKey();
        /// <summary>
        /// 开始接受文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        void Receive(String filePath);
    }

    /// <summary>
    /// 在线文件发送方方法
    /// </summary>
    public interface IFileSendHelper : IFileTransferHelper
    {
        /// <summary>
        /// 握手完成
        /// </summary>
        event HandshakeCompletedHandel HandshakeCompleted;
        /// <summary>
        /// 开始发送数据
        /// </summary>
        event FileStartSendHandel FileStartSend;
        /// <summary>
        /// 开始连接服务器
        /// </summary>
        /// <param name="address">远程服务器IP地址</param>
        /// <param name="port">远程服务器端口</param>
        Boolean Connect(String address, Int32 port);
        /// <summary>
        /// 发送完文件信息之后开始握手
        /// </summary>
        /// <param name="filePath">文件路径</param>
        void HandShake(String filePath);
        /// <summary>
        /// 开始发送
        /// </summary>
        void Send();
        /// <summary>
        /// 通知用户离线
        /// </summary>
        void HandOfflineSend();
    }

    /// <summary>
    /// 文件传输辅助接口
    /// </summary>
    public interface IFileTransferHelper
    {
        /// <summary>
        /// 传输进度
        /// </summary>
        event FileTransferProgressHandel FileTransferProgress;
        /// <summary>
        /// 传输完成
        /// </summary>
        event FileTransferCompletedHandel FileTransferCompleted;
        /// <summary>
        /// 关闭
        /// </summary>
        void Close();
        /// <summary>
        /// 取消文件传输
        /// </summary>
        void Cancel();
        /// <summary>
        /// 通知对方用户下线
        /// </summary>
        void UserOfflineStop();
    }

    /// <summary>
    /// 文件传输状态
    /// </summary>
    public enum OnLineFileSendStatus : byte
    {
        /// <summary>
        /// 未连接或者已中断
        /// </summary>
        DisConnect = 0x0,
        /// <summary>
        /// 正在连接
        /// </summary>
        Connecting = 0x1,
        /// <summary>
        /// 已经连接，正在握手
        /// </summary>
        HandShakeing=0x2,
        /// <summary>
        /// 握手成功等待接受方查询目标文件是否已存在
        /// </summary>
        WaitReceive=0x3,
        /// <summary>
        /// 正在发送
        /// </summary>
        Sending = 0x4,
        /// <summary>
        /// 传输已关闭
        /// </summary>
        Close=0x5,
    }
}
