/*
 * Json.NET model of an account-check result, mapping the server's keys onto the user's ids, type,
 * password and a password-update URL.
 */
using Newtonsoft.Json;
namespace WelriLix.PlainObject.Login
{
    public class JsonAccountCheckResultInfo
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }
        [JsonProperty("passId")]
        public string Password { get; set; }

        [JsonProperty("smeUserId")]
        public string SmeUserId { get; set; }

        [JsonProperty("userType")]
        public int UserType { get; set; }

        /// <summary>
        /// Nullable, so a missing or null typeCode stays null rather than becoming 0.
        /// </summary>
        [JsonProperty("typeCode")]
        public int? TypeCode { get; set; }

        [JsonProperty("typeDes")]
        public string TypeDes { get; set; }

        [JsonProperty("updateUrl")]
        public string UpdatePwdUrl { get; set; }
    }
}
