namespace WelriLix.Common
{
    /// <summary>
    /// 文件状态
    /// </summary>
    public class FileStatusType
    {
        #region 发送接收统一枚举      
        /// <summary>
        /// 接收成功
        /// </summary>
        public const int RecivedSuccessful = 101;
        /// <summary>
        /// 取消操作
        /// </summary>
        public const int RecivedCancel = 2;
        /// <summary>
        /// 接收错误
        /// </summary>
        public const int RecivedError = 6;
        /// <summary>
        /// 接收时创建文件失败
        /// </summary>
        public const int ReceivedCreateError = 7;
        /// <summary>
        /// 直接操作中，未处理
        /// </summary>
        public const int RecivedUnPress = 0;
        /// <summary>
        /// 正在接收
        /// </summary>
        public const int Reciveing = 1;
        /// <summary>
        /// 正常发送
        /// </summary>
        public const int SendedSuccessful = 100;
        /// <summary>
        /// 文件上传失败
        /// </summary>
        public const int SendedFail = 10;
        /// <summary>
        /// 文件被借用
        /// </summary>
        public const int SendedOccupy = 11;
        /// <summary>
        /// 发送取消
        /// </summary>
        public const int SendedCancel = 12;
        /// <summary>
        /// 发送中
        /// </summary>
        public const int Sending = 13;
        /// <summary>
        /// 上线发送中
        /// </summary>
        public const int HandOfflineSend = 14;
        #endregion

    }
}
