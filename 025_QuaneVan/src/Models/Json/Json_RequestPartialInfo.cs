/*
 * Sign result for a chunked upload: the single-file sign fields plus an upload id and a target URL
 * for each part.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QuaneVan.Models.Json
{
    internal class Json_RequestPartialInfo : Json_ResultSignInfo
    {
        /// <summary>
        /// 分块上传id
        /// </summary>
        [JsonProperty("uploadId")]
        public string UploadId { get; set; }

        /// <summary>
        /// 分块
        /// </summary>
        [JsonProperty("parts")]
        public List<parts> Parts { get; set; }
    }

    /// <summary>
    /// Pairs one part number with the URL that part goes to.
    /// </summary>
    internal class parts
    {
        [JsonProperty("part")]
        public int Part { get; set; }
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
