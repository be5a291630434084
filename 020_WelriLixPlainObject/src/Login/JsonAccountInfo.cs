/*
 * Json.NET model of one account entry, mapping keys such as showInfo and passId onto differently
 * named properties.
 */
using Newtonsoft.Json;


namespace WelriLix.PlainObject.Login
{
    public class JsonAccountInfo
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("account")]
        public string Account { get; set; }

        [JsonProperty("showInfo")]
        public string AccountShow { get; set; }
        [JsonProperty("passId")]
        public string Password { get; set; }

        [JsonProperty("smeUserId")]
        public string SmeUserId { get; set; }

        /// <summary>
        /// Not nullable: a missing userType deserializes to 0.
        /// </summary>
        [JsonProperty("userType")]
        public int UserType { get; set; }
    }
}
