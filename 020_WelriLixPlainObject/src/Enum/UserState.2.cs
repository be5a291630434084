namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// Online is 0, so a default state reads as online. Use None = 5 when the state is unknown.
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
        /// 勿扰
        /// </summary>
        Disturb = 3,

        /// <summary>
        /// 离线
        /// </summary>
        Offline = 4,

        /// <summary>
        /// 无
        /// </summary>
        None = 5,
    }
}
