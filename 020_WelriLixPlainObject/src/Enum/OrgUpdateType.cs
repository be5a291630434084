namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 更新类型
    /// </summary>
    public enum OrgUpdateType
    {
        /// <summary>
        /// 增量更新
        /// </summary>
        IncreUpdate = 1,
        /// <summary>
        /// 全量更新
        /// </summary>
        FullUpdate = 0
    }
}
