/*
 * JSON shape naming one chunk of a multipart upload by file id, shared upload id and chunk number.
 */
using Newtonsoft.Json;

namespace QuaneVan.Models.Json
{
    public class Json_RequestPart
    {
        /// <summary>
        /// 文件id
        /// </summary>
        [JsonProperty("fileId")]
        public string FileId { get; set; }
        /// <summary>
        ///共享标识
        /// </summary>
        [JsonProperty("uploadId")]
        public string UploadId { get; set; }
        /// <summary>
        /// 分片号
        /// </summary>
        [JsonProperty("chunkNumber")]
        public long ChunkNumber { get; set; }
    }
}
