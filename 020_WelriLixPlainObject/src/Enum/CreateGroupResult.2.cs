namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 创建群组结果
    /// </summary>
    public enum CreateGroupResult
    {
        /// <summary>
        /// 创建成功
        /// </summary>
        Success,
        /// <summary>
        /// 数量已达到上限
        /// </summary>
        MaxCount,
        /// <summary>
        /// 权限受限
        /// </summary>
        NoAuth,
        /// <summary>
        /// 创建失败
        /// </summary>
        Error
    }
}
