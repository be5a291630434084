namespace WelriLix.PlainObject.MvcModel.Message
{
    using Newtonsoft.Json;

    /// <summary>
    /// 消息中的语音
    /// </summary>
    public class VoiceVo
    {
        /// <summary>
        /// 语音文件ID（文件服务器上的amr文件）
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// 时长，毫秒
        /// </summary>
        [JsonProperty("time")]
        public int Time { get; set; }
    }
}
