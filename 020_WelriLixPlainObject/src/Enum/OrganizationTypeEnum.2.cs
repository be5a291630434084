namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 组织机构类型
    /// </summary>
    public enum OrganizationTypeEnum
    {
        /// <summary>
        /// 普通ou
        /// </summary>
        Common =1,

        /// <summary>
        /// Has no description here. Use the name as it is.
        /// </summary>
        XZB =2,

        JXB =3
    }
}
