namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 消息发送情况
    /// </summary>
    public enum MessageSendStatus
    {
        /// <summary>
        /// 发送中 
        /// </summary>
        Sending = 0,
        /// <summary>
        /// 成功
        /// </summary>
        Success = 1,
        /// <summary>
        /// 失败
        /// </summary>
        Fail = 2,
        /// <summary>
        /// 超时
        /// </summary>
        TimeOut = 3
    }
}
