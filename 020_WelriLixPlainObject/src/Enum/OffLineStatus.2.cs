namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 离线状态
    /// </summary>
    public enum OffLineStatus
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal,

        /// <summary>
        /// 手动离线
        /// </summary>
        ManualOffLine,

        /// <summary>
        /// 其他地方登录
        /// </summary>
        OtherAddressLogin,

        /// <summary>
        /// 正在连接
        /// </summary>
        Connecting
    }
}
