namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 人员 标记
    /// </summary>
    public enum UserDataFlag
    {
        /// <summary>
        /// 发信人标记
        /// </summary>
        PusherFlag = 0,
        /// <summary>
        /// 收信人标记
        /// </summary>
        PlayerFlag = 1
    }
}
