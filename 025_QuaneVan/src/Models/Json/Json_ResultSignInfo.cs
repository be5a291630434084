using Newtonsoft.Json;

namespace QuaneVan.Models.Json
{
    /// <summary>
    /// Sign reply. When Exist is true the file is already stored and Url is not used; otherwise Url
    /// is where the file body is sent.
    /// </summary>
    public class Json_ResultSignInfo
    {
        /// <summary>
        /// 是否已上传
        /// </summary>
        [JsonProperty("exist")]
        public bool Exist { get; set; }
        /// <summary>
        /// 文件id
        /// </summary>
        [JsonProperty("fileId")]
        public string FileId { get; set; }
        /// <summary>
        /// 文件名
        /// </summary>
        [JsonProperty("filename")]
        public string Filename { get; set; }
        /// <summary>
        /// 存储方式
        /// </summary>
        [JsonProperty("storage")]
        public string Storage { get; set; }
        /// <summary>
        /// 上传链接
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }
    }
}
