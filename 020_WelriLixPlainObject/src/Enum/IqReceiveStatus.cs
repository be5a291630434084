namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// iq请求接收状况
    /// </summary>
    public enum IqReceiveStatus
    {
        /// <summary>
        /// 接收中
        /// </summary>
        Receiveing = 0,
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
