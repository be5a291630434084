/*
 * Response for one meeting: the generic result base wraps a Json_OneMettingContent, whose
 * "content" field holds the meeting itself.
 */
namespace WelriLix.PlainObject.Live
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 获取一个会议（以及会议开始）的返回
    /// </summary>
    public class Json_GetOneMetting : Json_ResposeResultBase<Json_OneMettingContent>
    {
    }

    public class Json_OneMettingContent
    {
        [JsonProperty("content")]
        public Json_OneMettingInfo Content { get; set; }
    }
}
