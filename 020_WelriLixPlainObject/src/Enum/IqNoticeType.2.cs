namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// IQ 通知状态
    /// </summary>
    public enum IqNoticeType
    {
        /// <summary>
        /// 组织架构变更
        /// </summary>
        OrgUpdate = 0
    }
}
