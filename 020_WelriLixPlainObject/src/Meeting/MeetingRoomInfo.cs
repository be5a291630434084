namespace WelriLix.PlainObject.Meeting
{
    using Newtonsoft.Json;

    /// <summary>
    /// 会议室
    /// </summary>
    public class MeetingRoomInfo : MeetingRoomInfoBase
    {
    }

    /// <summary>
    /// 查找会议室时的会议室，HasConflict 为 1 时该时段已被占用
    /// </summary>
    public class SelectMeetingRoomInfo : MeetingRoomInfo
    {
        [JsonProperty("hasConflict")]
        public int? HasConflict { get; set; }
    }
}
