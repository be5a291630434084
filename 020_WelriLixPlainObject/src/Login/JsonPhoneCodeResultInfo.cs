/*
 * Result payload of the phone-code response: error code and message as strings, plus the accounts
 * found.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace WelriLix.PlainObject.Login
{
    public class JsonPhoneCodeResultInfo
    {
        [JsonProperty("errcode")]
        public string Errcode { get; set; }
        [JsonProperty("errmsg")]
        public string Errmsg { get; set; }
        [JsonProperty("accountList")]
        public List<JsonAccountInfo> AccountList { get; set; }
    }
}
