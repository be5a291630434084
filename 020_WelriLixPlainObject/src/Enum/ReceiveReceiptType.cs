namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 消息接收类型
    /// </summary>
    public enum ReceiveReceiptType
    {
        /// <summary>
        /// 未知
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// 聊天
        /// </summary>
        Chat = 1,
        /// <summary>
        /// 群聊
        /// </summary>
        GroupChat = 2,
        /// <summary>
        /// 通知
        /// </summary>
        HeadLine = 3
    }
}
