/*
 * Image attachment of a chat message. Only fileId, name, size, fileType, samllImageId and
 * downloadUrl go into the message JSON; ImageLocation, SendImageLocation and ImageIndex are
 * JsonIgnore and exist only on the local object, so a received image has them empty or 0 until the
 * client sets them. Size, as in Filevo, is a byte count kept as text.
 */
namespace WelriLix.PlainObject.MvcModel.Message
{
    using Newtonsoft.Json;

    /// <summary>
    /// 消息中的图片
    /// </summary>
    public class Imagevo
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

        /// <summary>
        /// 缩略图的图片ID
        /// </summary>
        [JsonProperty("samllImageId")]
        public string SamllImageId { get; set; }

        /// <summary>
        /// 本地图片路径
        /// </summary>
        [JsonIgnore]
        public string ImageLocation { get; set; }

        /// <summary>
        /// 待发送（压缩后）的本地图片路径
        /// </summary>
        [JsonIgnore]
        public string SendImageLocation { get; set; }

        /// <summary>
        /// 图片在所属消息中的序号（显示时编号）
        /// </summary>
        [JsonIgnore]
        public int ImageIndex { get; set; }

        /// <summary>
        /// 新版文件服务器的下载地址，为空时按文件ID从文件服务器下载
        /// </summary>
        [JsonProperty("downloadUrl")]
        public string DownloadUrl { get; set; }
    }
}
