namespace WelriLix.PlainObject.Meeting
{
    using Newtonsoft.Json;

    /// <summary>
    /// 会议地点
    /// </summary>
    public class MeetingRoomInfoBase
    {
        [JsonProperty("roomId")]
        public string RoomId { get; set; }

        [JsonProperty("roomName")]
        public string RoomName { get; set; }

        [JsonProperty("areaName")]
        public string AreaName { get; set; }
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
