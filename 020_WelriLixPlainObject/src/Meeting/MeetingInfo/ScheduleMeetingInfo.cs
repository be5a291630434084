namespace WelriLix.PlainObject.Meeting.MeetingInfo
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 预约（或修改）会议时提交的信息
    /// </summary>
    public class ScheduleMeetingInfo : MeetingInfoBase
    {
        /// <summary>
        /// 参会人（第三方用户号）
        /// </summary>
        [JsonProperty("members")]
        public IList<string> Members { get; set; }

        /// <summary>
        /// 签到负责人（第三方用户号）
        /// </summary>
        [JsonProperty("signInLeader")]
        public IList<string> SignInLeader { get; set; }
    }
}
