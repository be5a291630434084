namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 用户状态
    /// </summary>
    public enum UserState
    {
        /// <summary>
        /// 在线
        /// </summary>
        Online = 0,
        /// <summary>
        /// 离开
        /// </summary>
        Leaveing = 1,
        /// <summary>
        /// 忙碌
        /// </summary>
        Busy = 2,
        /// <summary>
        /// 请勿打扰
        /// </summary>
        Disturb = 3,
        /// <summary>
        /// 离线
        /// </summary>
        Offline = 4,
        /// <summary>
        /// 未定义
        /// </summary>
        None = 5,
        /// <summary>
        /// 隐身
        /// </summary>
        Hidden = 6
    }
}
