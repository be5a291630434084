/*
 * Top-level object whose "userList" key fills UserList with the login user lists.
 */
using Newtonsoft.Json;

namespace WelriLix.PlainObject.Login
{
    public class XmlUserInfo
    {
        [JsonProperty(PropertyName = "userList")]
        public LoginUserInfo UserList
        {
            get;
            set;
        }
    }
}
