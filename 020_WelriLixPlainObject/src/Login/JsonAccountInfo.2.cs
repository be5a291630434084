/*
 * Holds one account entry from the phone verification-code login reply. Note that "showInfo" fills
 * AccountShow and "passId" fills Password, so renaming these properties leaves the JSON keys
 * unchanged.
 */
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
    /// <summary>
    /// 手机验证码登陆 解析json用的
    /// </summary>
    public class JsonAccountInfo
    {
        [JsonProperty(PropertyName = "userId")]
        public string UserId { get; set; }

        [JsonProperty(PropertyName = "account")]
        public string Account { get; set; }

        [JsonProperty(PropertyName = "showInfo")]
        public string AccountShow { get; set; }

        [JsonProperty(PropertyName = "passId")]
        public string Password { get; set; }

        [JsonProperty(PropertyName = "smeUserId")]
        public string SmeUserId { get; set; }

        [JsonProperty(PropertyName = "userType")]
        public int UserType { get; set; }

        [JsonProperty(PropertyName = "imId")]
        public string ImId { get; set; }
    }
}
