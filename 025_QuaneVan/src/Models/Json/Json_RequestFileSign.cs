using Newtonsoft.Json;

namespace QuaneVan.Models.Json
{
    /// <summary>
    /// 上传签名请求
    /// </summary>
    public class Json_RequestFileSign
    {
        /// <summary>
        /// 签名有效期（秒）
        /// </summary>
        [JsonProperty("expires")]
        public int Expires { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        [JsonProperty("filename")]
        public string FileName { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("filesize")]
        public long FileSize { get; set; }
        /// <summary>
        /// 文件md5
        /// </summary>
        [JsonProperty("signature")]
        public string Signature { get; set; }
        /// <summary>
        /// 来源
        /// </summary>
        [JsonProperty("source")]
        public string Source { get; set; }
        /// <summary>
        /// 文件类型
        /// </summary>
        [JsonProperty("type")]
        public string Type { get; set; }
        /// <summary>
        /// 指定存储文件名
        /// </summary>
        [JsonProperty("appointName", NullValueHandling = NullValueHandling.Ignore)]
        public string AppointName { get; set; }
        /// <summary>
        /// 分片数（仅分片上传）
        /// </summary>
        [JsonProperty("chunkNumber", NullValueHandling = NullValueHandling.Ignore)]
        public int? ChunkNumber { get; set; }
    }
}
