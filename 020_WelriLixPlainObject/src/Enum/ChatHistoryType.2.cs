namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 聊天记录类型枚举类
    /// </summary>
    public enum ChatHistoryType
    {
        /// <summary>
        /// 单聊
        /// </summary>
        Chat = 1,

        /// <summary>
        /// 群聊
        /// </summary>
        GroupChat = 2,

        /// <summary>
        /// 推送
        /// </summary>
        HeadLine = 3
    }
}
