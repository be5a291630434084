using System.Collections.Generic;
using Newtonsoft.Json;
using WelriLix.PlainObject.Meeting;

namespace WelriLix.ViewModels.Meeting.ReadMeeting
{
    /// <summary>
    /// 会议-议题参数
    /// </summary>
    public class MeetingSubjectParam
    {
        /// <summary>
        /// 发言的用户的id
        /// </summary>
        [JsonProperty("speakIds")]
        [System.Obsolete]
        public IList<string> SpeakIds { get; set; }

        /// <summary>
        /// 发言用户的用户信息
        /// </summary>
        [JsonProperty("speaks")]
        public IList<MeetingAddUserInfo> Speaks { get; set; }
    }
}
