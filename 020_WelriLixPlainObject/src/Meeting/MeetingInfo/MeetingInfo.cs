/*
 * Adds what only a queried meeting has to the shared MeetingInfoBase fields: status, display names
 * of presenter and creator, member objects and the real start and end times. Members and
 * SignInLeader here are MeetingMemberInfo objects, while ScheduleMeetingInfo sends plain user
 * numbers.
 */
namespace WelriLix.PlainObject.Meeting.MeetingInfo
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 查询到的会议
    /// </summary>
    public class MeetingInfo : MeetingInfoBase
    {
        /// <summary>
        /// Nullable, so a response without a status leaves it null and not the enum's default
        /// value.
        /// </summary>
        [JsonProperty("status")]
        public MeetingStatus? Status { get; set; }

        [JsonProperty("presenterName")]
        public string PresenterName { get; set; }

        [JsonProperty("presenterGender")]
        public string PresenterGender { get; set; }

        [JsonProperty("creatorName")]
        public string CreatorName { get; set; }

        /// <summary>
        /// 参会人
        /// </summary>
        [JsonProperty("members")]
        public List<MeetingMemberInfo> Members { get; set; }

        /// <summary>
        /// Nullable count from the server, read apart from the Members list.
        /// </summary>
        [JsonProperty("memberCount")]
        public int? MemberCount { get; set; }

        /// <summary>
        /// 签到负责人
        /// </summary>
        [JsonProperty("signInLeader")]
        public List<MeetingMemberInfo> SignInLeader { get; set; }

        [JsonProperty("realStartTime")]
        public string RealStartTime { get; set; }

        [JsonProperty("realEndTime")]
        public string RealEndTime { get; set; }
    }
}
