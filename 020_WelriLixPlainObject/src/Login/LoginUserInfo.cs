/*
 * Wraps user lists under a "userList" key. LoginUserInfo splits entries into account users
 * ("user") and SMS users ("sms"). ItemIsReference writes and reads repeated list items as
 * references.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
    public class XmlUserInfo
    {
        [JsonProperty("userList")]
        public LoginUserInfo UserList { get; set; }
    }

    public class LoginUserInfo
    {
        [JsonProperty(PropertyName = "user", ItemIsReference = true)]
        public List<LoginAccountUserData> AccountUsers
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "sms", ItemIsReference = true)]
        public List<LoginSmsUserData> SmsUsers
        {
            get;
            set;
        }
    }
}
