namespace WelriLix.Common.FileTransfer
{
    /// <summary>
    /// 数据传输状态枚举
    /// </summary>
    public enum FileTransferStatus : byte
    {
        #region Publish

        /// <summary>
        /// 连接对方
        /// </summary>
        HandShake = 0x0,
        /// <summary>
        /// 传输中
        /// </summary>
        Transfering = 0x1,
        /// <summary>
        /// 心跳
        /// </summary>
        Heartbeat = 0x2,
        /// <summary>
        /// 发送方通知目标用户不在线取消
        /// </summary>
        HandOfflineSend = 0x3,

        /// <summary>
        /// 连接成功
        /// </summary>
        HandShakeReturn = 0x64,
        /// <summary>
        /// 接收完毕最后一个数据包
        /// </summary>
        ReceiveCompleted = 0x65,
        /// <summary>
        /// 开始接收文件
        /// </summary>
        StartReceive = 0x66,
        
        #endregion

        #region System

        /// <summary>
        /// 取消传输
        /// </summary>
        CancelTransfer = 0xc8,
        /// <summary>
        /// 可以接受文件数据包了
        /// </summary>
        CanReceiveFilePacket = 0xc9,

        #endregion
    }
}
