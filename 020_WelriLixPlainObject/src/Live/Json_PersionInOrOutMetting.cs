/*
 * Response for a member joining or leaving a meeting: the generic result base wraps a
 * Json_PersionInOrOutMettingInfo that says whether entry is allowed and which client type is
 * already in the meeting.
 */
namespace WelriLix.PlainObject.Live
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Common;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 人员参加/退出会议的返回
    /// </summary>
    public class Json_PersionInOrOutMetting : Json_ResposeResultBase<Json_PersionInOrOutMettingInfo>
    {
    }

    public class Json_PersionInOrOutMettingInfo
    {
        /// <summary>
        /// 是否允许进入会议
        /// </summary>
        [JsonProperty("isAllowEnter")]
        public bool IsAllowEnter { get; set; }

        /// <summary>
        /// 已在会议中的客户端
        /// </summary>
        [JsonProperty("client")]
        public LiveClientType Client { get; set; }
    }
}
