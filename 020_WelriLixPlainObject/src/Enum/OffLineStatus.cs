namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 离线状态枚举
    /// </summary>
    public enum OffLineStatus
    {
        /// <summary>
        /// 正常状态
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 手工离线
        /// </summary>
        ManualOffLine = 1,
        /// <summary>
        /// 其他地方登陆
        /// </summary>
        OtherAddressLogin = 2,
        /// <summary>
        /// 连接中
        /// </summary>
        Connecting = 3,
        /// <summary>
        /// 离线，可自动重新登录
        /// </summary>
        None = 4,
        /// <summary>
        /// 被其他设备挤下线
        /// </summary>
        ByOtherDevice = 5
    }
}
