/*
 * One live or meeting message. ActionType names the action, and the other fields carry what that
 * action needs, so many stay null in a given message. Times and expected duration are strings,
 * Streams is JSON text needing its own parse, and added members come both as bare ids in
 * AddUserIds and as MeetingAddUserInfo objects in AddUsers.
 */
namespace WelriLix.PlainObject.MvcModel.Message
{
    using System.Collections.Generic;
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Enum;
    using WelriLix.PlainObject.Meeting;

    /// <summary>
    /// 直播和会议的消息
    /// </summary>
    public class VideoVo
    {
        [JsonProperty("actionType")]
        public LiveActionType ActionType { get; set; }

        /// <summary>
        /// The JSON uses "mettingId" here but "meetingStartTime" and "meetingEndTime" below, so
        /// each key must stay exactly as written to match the server.
        /// </summary>
        [JsonProperty("mettingId")]
        public string MettingId { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("presenter")]
        public string Presenter { get; set; }

        [JsonProperty("presenterName")]
        public string PresenterName { get; set; }

        [JsonProperty("groupId")]
        public string GroupId { get; set; }

        [JsonProperty("roomNo")]
        public string RoomNo { get; set; }

        [JsonProperty("mettingStartTimeType")]
        public LiveStartTimeType MettingStartTimeType { get; set; }

        [JsonProperty("meetingStartTime")]
        public string MeetingStartTime { get; set; }

        [JsonProperty("meetingEndTime")]
        public string MeetingEndTime { get; set; }

        [JsonProperty("mettingExpectedTime")]
        public string MettingExpectedTime { get; set; }

        /// <summary>
        /// Status, Client and ActionType are non-nullable enums, so a missing field reads as the
        /// enum's default value.
        /// </summary>
        [JsonProperty("status")]
        public MeetingStatus Status { get; set; }

        [JsonProperty("nowStreamId")]
        public string NowStreamId { get; set; }

        /// <summary>
        /// 流列表的JSON文本
        /// </summary>
        [JsonProperty("streams")]
        public string Streams { get; set; }

        [JsonProperty("speaker")]
        public string Speaker { get; set; }

        [JsonProperty("enterTime")]
        public string EnterTime { get; set; }

        [JsonProperty("client")]
        public LiveClientType Client { get; set; }

        [JsonProperty("addUserIds")]
        public List<string> AddUserIds { get; set; }

        /// <summary>
        /// 添加的会议人员（含姓名、性别、头像）
        /// </summary>
        [JsonProperty("addUsers")]
        public List<MeetingAddUserInfo> AddUsers { get; set; }
    }
}
