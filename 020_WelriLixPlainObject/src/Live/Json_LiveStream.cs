/*
 * One live stream with its pull and push addresses. Per the Json_OneMettingInfo comment, arrays of
 * it arrive as JSON text in a Streams string, so they need their own parse.
 */
namespace WelriLix.PlainObject.Live
{
    using Newtonsoft.Json;

    /// <summary>
    /// 直播流
    /// </summary>
    public class Json_LiveStream
    {
        [JsonProperty("streamId")]
        public string StreamId { get; set; }

        /// <summary>
        /// 拉流地址
        /// </summary>
        [JsonProperty("rtmpPullAddr")]
        public string RtmpPullAddr { get; set; }

        /// <summary>
        /// 推流地址
        /// </summary>
        [JsonProperty("rtmpPushAddr")]
        public string RtmpPushAddr { get; set; }

        /// <summary>
        /// 是否屏幕共享的流
        /// </summary>
        [JsonProperty("isShareScreen")]
        public bool IsShareScreen { get; set; }
    }
}
