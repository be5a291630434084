/*
 * Holds the phone-code reply body: an error code and message, both kept as strings, plus the
 * accounts found for that phone. AccountList stays null when the key is absent.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
namespace WelriLix.PlainObject.Login
{
    public class JsonPhoneCodeResultInfo
    {
        /// <summary>
        /// 密钥错误码
        /// </summary>
        [JsonProperty(PropertyName = "errcode")]
        public string Errcode { get; set; }

        /// <summary>
        /// 密钥错误描述
        /// </summary>
        [JsonProperty(PropertyName = "errmsg")]
        public string Errmsg { get; set; }

        /// <summary>
        /// 账户列表
        /// </summary>
        [JsonProperty(PropertyName = "accountList")]
        public List<JsonAccountInfo> AccountList { get; set; }
    }

}
