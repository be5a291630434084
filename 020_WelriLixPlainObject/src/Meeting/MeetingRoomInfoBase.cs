/*
 * Room and file records shared by meeting requests and results: MeetingRoomInfoBase gives RoomId
 * and RoomName through IGetId and IGetName, and MeetingRoomInfo and SelectMeetingRoomInfo derive
 * from it. MeetingFileInfo pairs a file server id with its display name.
 */
namespace WelriLix.PlainObject.Meeting
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 会议地点
    /// </summary>
    public class MeetingRoomInfoBase : IGetId, IGetName
    {
        [JsonProperty("roomId")]
        public string RoomId { get; set; }

        [JsonProperty("roomName")]
        public string RoomName { get; set; }

        [JsonProperty("areaName")]
        public string AreaName { get; set; }

        public string GetId()
        {
            return RoomId;
        }

        public string GetName()
        {
            return RoomName;
        }
    }

    /// <summary>
    /// 会议文件
    /// </summary>
    public class MeetingFileInfo
    {
        [JsonProperty("fileId")]
        public string FileId { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }
    }
}
