namespace WelriLix.PlainObject.Common
{
    using Newtonsoft.Json;
    /// <summary>
    /// 消息体基类
    /// </summary>
    public class IContent<T>
    {
        /// <summary>
        /// 消息体
        /// </summary>
        [JsonProperty("content")]
        public T Content { get; set; }
    }
}
