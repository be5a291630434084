/*
 * Maps the token endpoint's JSON fields onto properties. Time is excluded from JSON and set
 * locally when the token is parsed, for expiry checks.
 */
using System;
using Newtonsoft.Json;

namespace WelriLix.Services
{
    class JsonAccessToken
    {
        [JsonProperty("access_token")]
        public string Token { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonProperty("scope")]
        public string Scope { get; set; }

        [JsonIgnore]
        public DateTime Time { get; set; }
    }
}
