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
        Discuss = 2,
        /// <summary>
        /// 组织机构
        /// </summary>
        Organization = 3
    }
}
