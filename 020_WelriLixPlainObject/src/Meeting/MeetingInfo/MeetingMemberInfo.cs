/*
 * One meeting member, readable through IGetId and IGetName by code that treats members, rooms and
 * added users alike. SignInUserInfo extends it with the sign-in time, so a signed-in member can be
 * passed wherever a MeetingMemberInfo is expected.
 */
namespace WelriLix.PlainObject.Meeting.MeetingInfo
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 参会人
    /// </summary>
    public class MeetingMemberInfo : IGetId, IGetName
    {
        /// <summary>
        /// 第三方用户号
        /// </summary>
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("headUrl")]
        public string HeadUrl { get; set; }

        public string GetId()
        {
            return UserId;
        }

        public string GetName()
        {
            return UserName;
        }
    }

    /// <summary>
    /// 已签到的参会人
    /// </summary>
    public class SignInUserInfo : MeetingMemberInfo
    {
        [JsonProperty("signTime")]
        public string SignTime { get; set; }
    }
}
