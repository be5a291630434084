namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Success is 0, so an unset value reads as Success.
    /// </summary>
    public enum CreateGroupResult
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success = 0,
        /// <summary>
        /// 超上限
        /// </summary>
        MaxCount = 1,
        /// <summary>
        /// 无权限
        /// </summary>
        NoAuth = 2,
        /// <summary>
        /// 失败
        /// </summary>
        Error = 3
    }
}
