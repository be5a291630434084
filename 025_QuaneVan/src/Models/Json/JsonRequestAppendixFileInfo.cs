using Newtonsoft.Json;

namespace QuaneVan.Models.Json
{
    /// <summary>
    /// 请求附件文件信息
    /// </summary>
    public struct JsonRequestAppendixFileInfo
    {
        /// <summary>
        /// 文件id
        /// </summary>
        [JsonProperty("fileId")]
        public string FileId { get; set; }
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
        /// 文件类型
        /// </summary>
        [JsonProperty("appendixType")]
        public string AppendixType { get; set; }
    }
}
