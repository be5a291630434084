namespace WelriLix.PlainObject.MvcModel.Message
{
    /// <summary>
    /// 直播消息的发送参数
    /// </summary>
    public class LiveMessageSendParam
    {
        /// <summary>
        /// 发送的消息
        /// </summary>
        public object Param { get; set; }

        /// <summary>
        /// 是否放入本地缓存
        /// </summary>
        public bool IsInCache { get; set; }
    }
}
