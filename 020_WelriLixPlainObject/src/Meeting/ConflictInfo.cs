/*
 * One clash found for a booking: a meeting room or a person, named by ConflictId, together with
 * the meeting that already takes that time.
 */
namespace WelriLix.PlainObject.Meeting
{
    using Newtonsoft.Json;

    /// <summary>
    /// 预约时间内与其他会议冲突的会议室或参会人
    /// </summary>
    public class ConflictInfo
    {
        /// <summary>
        /// 冲突的是会议室还是人
        /// </summary>
        [JsonProperty("conflictType")]
        public MeetingParamType? ConflictType { get; set; }

        /// <summary>
        /// 会议室ID或第三方用户号
        /// </summary>
        [JsonProperty("conflictId")]
        public string ConflictId { get; set; }

        /// <summary>
        /// 冲突的会议
        /// </summary>
        [JsonProperty("meetingId")]
        public string MeetingId { get; set; }

        /// <summary>
        /// Subject and the two times describe the existing meeting named by MeetingId, not the one
        /// being booked; the times stay as server strings.
        /// </summary>
        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("meetingStartTime")]
        public string MeetingStartTime { get; set; }

        [JsonProperty("meetingEndTime")]
        public string MeetingEndTime { get; set; }
    }
}
