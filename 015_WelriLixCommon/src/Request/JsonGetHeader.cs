/*
 * Request body for fetching avatars, serialized by Newtonsoft.Json under the keys token,
 * userNoList, headType and serverTime; one request can name several users but only one image size.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriLix.Common.Request
{
    /// <summary>
    /// 下载头像的请求参数
    /// </summary>
    public class JsonGetHeader
    {
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// 需要获取头像的用户编号
        /// </summary>
        [JsonProperty("userNoList")]
        public List<string> UserNoList { get; set; }

        /// <summary>
        /// 头像的类型 100小图  165中图  400大图
        /// </summary>
        [JsonProperty("headType")]
        public int HeadType { get; set; }

        [JsonProperty("serverTime")]
        public string ServerTime { get; set; }
    }
}
