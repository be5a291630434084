namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 消息回执类型
    /// </summary>
    public enum ReceiveReceiptType
    {
        /// <summary>
        /// 聊天消息
        /// </summary>
        Chat = 1,

        /// <summary>
        /// 群聊消息
        /// </summary>
        GroupChat = 2,
        

        /// <summary>
        /// 推送消息
        /// </summary>
        HeadLine = 3
    }
}
