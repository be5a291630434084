namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 讨论组配置
    /// </summary>
    public enum GroupUserRole
    {
        /// <summary>
        /// 创建者
        /// </summary>
        Create = 10,
        /// <summary>
        /// 管理员
        /// </summary>
        Administrator = 20,
        /// <summary>
        /// 普通人员
        /// </summary>
        User = 50,
    }
}
