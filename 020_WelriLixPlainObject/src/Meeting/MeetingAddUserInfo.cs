/*
 * A person added to a meeting, readable through IGetId and IGetName so shared code can get UserId
 * and UserName without knowing this type.
 */
namespace WelriLix.PlainObject.Meeting
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 会议中添加的人员（主席台名单、添加人员消息）
    /// </summary>
    public class MeetingAddUserInfo : IGetId, IGetName
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("userName")]
        public string UserName { get; set; }

        [JsonProperty("gender")]
        public string Gender { get; set; }

        [JsonProperty("headUrl")]
        public string HeadUrl { get; set; }

        /// <summary>
        /// Returns UserId as it is, null if it was never set.
        /// </summary>
        public string GetId()
        {
            return UserId;
        }

        public string GetName()
        {
            return UserName;
        }
    }
}
