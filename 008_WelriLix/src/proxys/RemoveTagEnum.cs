namespace WelriLix.proxys
{
    /// <summary>
    /// 用户、机构的删除标记（RemoveTag 字段）
    /// </summary>
    public enum RemoveTagEnum
    {
        /// <summary>
        /// 未删除
        /// </summary>
        NotRemove = 0,
        /// <summary>
        /// 已删除
        /// </summary>
        All = 1,
        /// <summary>
        /// 不在机构中的未知用户
        /// </summary>
        UnKnowUser = 2
    }
}
