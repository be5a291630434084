using Newtonsoft.Json;

namespace ExamQueCollect.Model.JsonModel
{
    /// <summary>
    /// 文件上传结果
    /// </summary>
    public class JsonFileUploadResult
    {
        /// <summary>
        /// 描述
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty("status")]
        public int Status { get; set; }
        /// <summary>
        /// 文件上传结果
        /// </summary>
        [JsonProperty("result")]
        public FileUploadResult FileUploadResult { get; set; }
    }

    /// <summary>
    /// 文件上传结果
    /// </summary>
    public class FileUploadResult
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        [JsonProperty("fileName")]
        public string FileName { get; set; }
        /// <summary>
        /// 文件大小
        /// </summary>
        [JsonProperty("size")]
        public long Size { get; set; }
        /// <summary>
        /// 文件Id
        /// </summary>
        [JsonProperty("fileId")]
        public string FileId { get; set; }
    }
}
