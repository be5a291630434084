namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Starts at 1, so a default 0 matches no organization type.
    /// </summary>
    public  enum OrganizationTypeEnum
    {
        /// <summary>
        /// 校级组织
        /// </summary>
        Common = 1,
        /// <summary>
        /// 校组织
        /// </summary>
        XZB = 2,
        /// <summary>
        /// 班级组织
        /// </summary>
        JXB = 3
    }
}
