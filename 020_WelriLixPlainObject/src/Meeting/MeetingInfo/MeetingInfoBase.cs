/*
 * Holds the meeting fields that both booking requests and query results carry; ScheduleMeetingInfo
 * and MeetingInfo derive from it and add their own member lists. Every enum and bool member is
 * nullable and every list is a reference, so a field the caller leaves unset stays null, and null
 * values are written to the JSON unless the serializer settings say otherwise. Times are strings
 * in the server's format.
 */
namespace WelriLix.PlainObject.Meeting.MeetingInfo
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 会议的公共信息（预约、修改与查询共用）
    /// </summary>
    public class MeetingInfoBase
    {
        [JsonProperty("meetingId")]
        public string MeetingId { get; set; }

        [JsonProperty("subject")]
        public string Subject { get; set; }

        [JsonProperty("meetingStartTime")]
        public string MeetingStartTime { get; set; }

        [JsonProperty("meetingEndTime")]
        public string MeetingEndTime { get; set; }

        /// <summary>
        /// 会议类型：线下、视频、线上线下
        /// </summary>
        [JsonProperty("meetingType")]
        public MeetingFromType? MeetingType { get; set; }

        /// <summary>
        /// Declared as MeetingRoomInfoBase, so on reading each place is created as that base type
        /// with only RoomId, RoomName and AreaName.
        /// </summary>
        [JsonProperty("placeList")]
        public IList<MeetingRoomInfoBase> PlaceList { get; set; }

        /// <summary>
        /// 主持人（第三方用户号）
        /// </summary>
        [JsonProperty("presenter")]
        public string Presenter { get; set; }

        /// <summary>
        /// 会议议题
        /// </summary>
        [JsonProperty("topics")]
        public string Topics { get; set; }

        /// <summary>
        /// 会前资料
        /// </summary>
        [JsonProperty("beforeFileFastDfs")]
        public IList<MeetingFileInfo> BeforeFileFastDfs { get; set; }

        /// <summary>
        /// NoticeTime, SignInRule and the two record rights are nullable enums: null means the
        /// field was not given, which differs from the enum's zero value.
        /// </summary>
        [JsonProperty("noticeTime")]
        public MeetingPreRemindType? NoticeTime { get; set; }

        [JsonProperty("signInRule")]
        public MeetingSignType? SignInRule { get; set; }

        [JsonProperty("recordUploadRight")]
        public RecordUploadRightType? RecordUploadRight { get; set; }

        [JsonProperty("recordDownloadRight")]
        public RecordDownloadRightType? RecordDownloadRight { get; set; }

        /// <summary>
        /// 视频会议的房间号
        /// </summary>
        [JsonProperty("roomNo")]
        public string RoomNo { get; set; }

        [JsonProperty("creator")]
        public string Creator { get; set; }

        /// <summary>
        /// 创建会议的客户端
        /// </summary>
        [JsonProperty("client")]
        public string Client { get; set; }

        /// <summary>
        /// 是否同时创建会议任务
        /// </summary>
        [JsonProperty("isCreatTask")]
        public bool? IsCreatTask { get; set; }
    }
}
