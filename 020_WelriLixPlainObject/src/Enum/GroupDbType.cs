namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 讨论组类型
    /// </summary>
    public enum GroupDbType
    {
        /// <summary>
        /// 群组
        /// </summary>
        Group = 1,
        /// <summary>
        /// 讨论组
        /// </summary>
        Discuss = 2
    }
}
