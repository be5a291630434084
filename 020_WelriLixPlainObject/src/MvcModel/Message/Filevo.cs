/*
 * File attachment of a chat message. Size is a byte count kept as a string, so callers parse it
 * before any arithmetic, and SourcePath is a JsonProperty, so the sender's local path goes along
 * in the message JSON.
 */
namespace WelriLix.PlainObject.MvcModel.Message
{
    using Newtonsoft.Json;

    /// <summary>
    /// 消息中的文件
    /// </summary>
    public class Filevo
    {
        [JsonProperty("fileId")]
        public string FileId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 字节数
        /// </summary>
        [JsonProperty("size")]
        public string Size { get; set; }

        [JsonProperty("fileType")]
        public string FileType { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// 发送方的本地路径
        /// </summary>
        [JsonProperty("sourcePath")]
        public string SourcePath { get; set; }
    }
}
