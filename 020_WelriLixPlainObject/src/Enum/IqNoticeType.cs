namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// iq请求响应枚举
    /// </summary>
    public enum IqNoticeType
    {
        /// <summary>
        /// 组织机构更新
        /// </summary>
        OrgUpdate = 0
    }
}
