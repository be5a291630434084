/*
 * Login options from the company code record. IsAllowScanCode and MsgPcAutoLoginDay are nullable,
 * so null shows the server did not send them; the other members fall back to false, the enum
 * default or 0.
 */
namespace WelriLix.PlainObject.MvcModel
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Enum;

    /// <summary>
    /// 登录规则
    /// </summary>
    public class LoginRule
    {
        [JsonProperty("isAllowAccount")]
        public bool IsAllowAccount { get; set; }

        [JsonProperty("isAllowMobile")]
        public bool IsAllowMobile { get; set; }

        [JsonProperty("isAllowScanCode")]
        public bool? IsAllowScanCode { get; set; }

        [JsonProperty("firstLoginWay")]
        public LoginWay FirstLoginWay { get; set; }

        [JsonProperty("showValidateCodeNumber")]
        public int ShowValidateCodeNumber { get; set; }

        [JsonProperty("msgPcAutoLoginDay")]
        public int? MsgPcAutoLoginDay { get; set; }
    }
}
