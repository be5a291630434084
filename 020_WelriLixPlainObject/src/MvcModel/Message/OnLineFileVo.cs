/*
 * Messages of the online file handshake: OnLineFileVo wraps the sender's OnLineSendFileInfo or the
 * receiver's OnLineRecevieFileInfo, and a null half is left out of the JSON, so each message
 * carries only the side that is set. Both halves have a Key field.
 */
namespace WelriLix.PlainObject.MvcModel.Message
{
    using Newtonsoft.Json;

    /// <summary>
    /// 在线文件握手消息：Type 1 为发送方请求（SendInfo），2 为接收方应答（ReceiveInfo）
    /// </summary>
    public class OnLineFileVo
    {
        [JsonProperty("type")]
        public int Type { get; set; }

        /// <summary>
        /// NullValueHandling.Ignore drops sendInfo when it is null, so a reply that sets only
        /// ReceiveInfo has no sendInfo key at all; the same holds for receiveInfo below.
        /// </summary>
        [JsonProperty(PropertyName = "sendInfo", NullValueHandling = NullValueHandling.Ignore)]
        public OnLineSendFileInfo SendInfo { get; set; }

        [JsonProperty(PropertyName = "receiveInfo", NullValueHandling = NullValueHandling.Ignore)]
        public OnLineRecevieFileInfo ReceiveInfo { get; set; }
    }

    /// <summary>
    /// 发送方的文件信息
    /// </summary>
    public class OnLineSendFileInfo
    {
        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("filePath")]
        public string FilePath { get; set; }

        [JsonProperty("fileSize")]
        public long FileSize { get; set; }

        [JsonProperty("key")]
        public string Key { get; set; }
    }

    /// <summary>
    /// 接收方绑定的地址
    /// </summary>
    public class OnLineRecevieFileInfo
    {
        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("address")]
        public string Address { get; set; }

        /// <summary>
        /// Address and Port give the endpoint the receiver bound, as a plain string and int.
        /// </summary>
        [JsonProperty("port")]
        public int Port { get; set; }

        /// <summary>
        /// 握手应答消息的时间（接收方收到时填入）
        /// </summary>
        [JsonIgnore]
        public string Time { get; set; }
    }
}
