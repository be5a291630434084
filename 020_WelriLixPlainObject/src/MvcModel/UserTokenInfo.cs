/*
 * Serializes a user number, password and Cversion under the JSON keys userNo, passwd and cversion.
 */
namespace WelriLix.PlainObject.MvcModel
{
    using Newtonsoft.Json;

    /// <summary>
    /// 文件服务器令牌中的用户信息
    /// </summary>
    public class UserTokenInfo
    {
        [JsonProperty("userNo")]
        public string UserNo { get; set; }

        [JsonProperty("passwd")]
        public string Password { get; set; }

        [JsonProperty("cversion")]
        public string Cversion { get; set; }
    }
}
