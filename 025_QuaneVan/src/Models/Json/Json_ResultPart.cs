/*
 * JSON shapes listing the parts a chunked upload already has on the server: the file and upload
 * ids, then each part's number, modified time, ETag and size.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace QuaneVan.Models.Json
{
    public class Json_ResultParts
    {
        /// <summary>
        /// 文件id
        /// </summary>
        [JsonProperty("fileId")]
        public string FileId { get; set; }

        /// <summary>
        /// 分块上传id
        /// </summary>
        [JsonProperty("uploadId")]
        public string UploadId { get; set; }
        /// <summary>
        /// 分块列表
        /// </summary>
        [JsonProperty("parts")]
        public List<Json_ResultPart> Parts { get; set; }
    }

    /// <summary>
    /// LastModified is numeric here, unlike the DateTime in the internal Part model, and ETag is
    /// kept exactly as received, without the quote stripping that Part applies.
    /// </summary>
    public class Json_ResultPart
    {
        /// <summary>
        /// 分块号
        /// </summary>
        [JsonProperty("partNumber")]
        public long PartNumber { get; set; }
        /// <summary>
        /// 更新时间
        /// </summary>
        [JsonProperty("lastModified")]
        public long LastModified { get; set; }
        /// <summary>
        /// md5值
        /// </summary>
        [JsonProperty("eTag")]
        public string ETag { get; set; }
        /// <summary>
        /// 分块大小
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }
    }
}
