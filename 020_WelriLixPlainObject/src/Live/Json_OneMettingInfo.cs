/*
 * Holds one live meeting as the server returns it. Start, end and real start times and the
 * expected duration all arrive as strings, so callers parse them themselves. Streams is not a
 * typed list but JSON text that needs a second deserialization. MemberList holds members already
 * in the live session, each with its client type.
 */
namespace WelriLix.PlainObject.Live
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Meeting;

    /// <summary>
    /// 一个直播会议的信息
    /// </summary>
    public class Json_OneMettingInfo
    {
        [JsonProperty("mettingId")]
        public string MettingId { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        /// <summary>
        /// Status is a non-nullable enum, so a response without a status field leaves it at the
        /// enum's default value.
        /// </summary>
        [JsonProperty("status")]
        public MeetingStatus Status { get; set; }

        [JsonProperty("mettingStartTime")]
        public string MettingStartTime { get; set; }

        [JsonProperty("mettingEndTime")]
        public string MettingEndTime { get; set; }

        /// <summary>
        /// 预计时长（分钟）
        /// </summary>
        [JsonProperty("mettingExpectedTime")]
        public string MettingExpectedTime { get; set; }

        [JsonProperty("realStartTime")]
        public string RealStartTime { get; set; }

        [JsonProperty("presenter")]
        public string Presenter { get; set; }

        [JsonProperty("creator")]
        public string Creator { get; set; }

        [JsonProperty("groupId")]
        public string GroupId { get; set; }

        [JsonProperty("nowStreamId")]
        public string NowStreamId { get; set; }

        /// <summary>
        /// 流列表的JSON文本（Json_LiveStream数组）
        /// </summary>
        [JsonProperty("streams")]
        public string Streams { get; set; }

        [JsonProperty("memberList")]
        public List<LiveMemberInfo> MemberList { get; set; }
    }
}
