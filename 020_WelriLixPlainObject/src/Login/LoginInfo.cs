/*
 * Maps a login JSON object: platformInfo stays an untyped object, while userInfo binds to
 * LoginUserInfo.
 */
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
    public class LoginInfo
    {
        [JsonProperty("platformInfo")]
        public object PlatformInfo { get; set; }

        [JsonProperty("userInfo")]
        public LoginUserInfo UserInfo { get; set; }
    }
}
