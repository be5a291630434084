namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Starts at 1, so a default 0 matches no member here.
    /// </summary>
    public enum ChatHistoryType
    {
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
