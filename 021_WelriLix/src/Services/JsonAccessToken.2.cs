using Newtonsoft.Json;

namespace WelriLix.Services
{
    /// <summary>
    /// Maps the OAuth token reply. In OAuth 2.0, expires_in is a lifetime in seconds, not a date.
    /// </summary>
    class JsonAccessToken
    {
        /// <summary>
        /// token
        /// </summary>
        [JsonProperty("access_token")]
        public string Token { get; set; }

        /// <summary>
        /// 类型
        /// </summary>
        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// 超息日期
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
        /// <summary>
        /// 权限
        /// </summary>
        [JsonProperty("scope")]
        public string Scope { get; set; }

    }
}
