namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 群组用户角色枚举
    /// </summary>
    public enum GroupUserRole
    {
        /// <summary>
        /// 群主
        /// </summary>
        Create = 10,

        /// <summary>
        /// 管理员
        /// </summary>
        Administrator = 20,

        /// <summary>
        /// 用户
        /// </summary>
        User = 50
    }
}
