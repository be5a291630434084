/*
 * One member in a live session, with the entry time kept as a server string and the client type
 * they joined from.
 */
namespace WelriLix.PlainObject.Live
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 已进入直播的成员
    /// </summary>
    public class LiveMemberInfo
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("enterTime")]
        public string EnterTime { get; set; }

        [JsonProperty("client")]
        public LiveClientType Client { get; set; }
    }
}
