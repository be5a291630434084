/*
 * Binds the JSON user and sms arrays to two typed lists.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelriLix.PlainObject.Login
{
    public class XmlLoginUserInfo
    {
        /// <summary>
        /// ItemIsReference makes Json.NET track list items by $id and $ref.
        /// </summary>
        [JsonProperty(PropertyName = "user", ItemIsReference = true)]
        public List<LoginAccountUserData> AccountUsers { get; set; }

        [JsonProperty(PropertyName = "sms", ItemIsReference = true)]
        public List<LoginSmsUserData> SmsUsers { get; set; }
    }
}
