using System;
using Newtonsoft.Json;

namespace ExamQueCollect.Model.JsonModel
{
    /// <summary>
    /// 应用对象
    /// </summary>
    public class JsonAccessToken
    {
        /// <summary>
        /// 访问令牌
        /// </summary>
        [JsonProperty("access_token")]
        public string Token { get; set; }
        /// <summary>
        /// 令牌类型
        /// </summary>
        [JsonProperty("token_type")]
        public string TokenType { get; set; }
        /// <summary>
        /// 过期时间
        /// </summary>
        [JsonProperty("expires_in")]
        public int ExpiresIn { get; set; }
        /// <summary>
        /// 权限
        /// </summary>
        [JsonProperty("scope")]
        public string Scope { get; set; }
        /// <summary>
        /// 获取时间
        /// </summary>
        [JsonIgnore]
        public DateTime Time { get; set; }
    }
}
