namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 第三方消息
    /// </summary>
    public enum ThirdMessageType
    {
        /// <summary>
        /// 系统通知消息
        /// </summary>
        System = 0,
        /// <summary>
        /// 系统提醒消息
        /// </summary>
        Notice = 1,
        /// <summary>
        /// 通讯消息
        /// </summary>
        Messenger = 2,
        /// <summary>
        /// 无类型
        /// </summary>
        None=255
    }
}
