/*
 * Holds one chat message as it travels in JSON: text, sender name, type, images, files, font
 * style, voice, online file, source, a sender-side key and video. Newtonsoft attributes fix the
 * JSON key of each property. ThirdMessageData derives from this class and inherits all of these
 * keys.
 */
using System.Collections.Generic;
using WelriLix.PlainObject.MvcModel.Message;
using Newtonsoft.Json;
using WelriLix.PlainObject.Enum;

namespace WelriLix.Common.Receive
{
    public class ClientMessageData
    {
        /// <summary>
        /// The constructor creates the lists and the voice object, so callers can add to them
        /// without null checks. Style, OnLineFile and Video start as null.
        /// </summary>
        public ClientMessageData()
        {
            Images = new List<Imagevo>();
            Files = new List<Filevo>();
            Voice = new VoiceVo();
            // Resource starts as "Msg_PC", and DefaultValueHandling.Include keeps it in the output
            // even when it matches a default.
            Resource = "Msg_PC";
            // A null SendNo is left out of the JSON because of NullValueHandling.Ignore.
            SendNo = null;
        }

        /// <summary>
        /// 文字内容
        /// </summary>
        [JsonProperty("content")]
        public string Content { get; set; }

        /// <summary>
        /// 发送端昵称
        /// </summary>
        [JsonProperty("sendName")]
        public string SendName { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        [JsonProperty("msgType")]
        public string MsgType { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        [JsonProperty("images")]
        public List<Imagevo> Images { get; set; }

        /// <summary>
        /// 文件
        /// </summary>
        [JsonProperty("files")]
        public List<Filevo> Files { get; set; }

        /// <summary>
        /// 样式
        /// </summary>
        [JsonProperty("style")]
        public FontStyleInfo Style { get; set; }

        /// <summary>
        /// 语音
        /// </summary>
        [JsonProperty("voice")]
        public VoiceVo Voice { get; set; }

        /// <summary>
        /// 在线文件
        /// </summary>
        [JsonProperty(PropertyName = "onLineFile", NullValueHandling = NullValueHandling.Ignore)]
        public OnLineFileVo OnLineFile { get; set; }

        /// <summary>
        /// 消息来源
        /// </summary>
        [JsonProperty(PropertyName = "resource", DefaultValueHandling = DefaultValueHandling.Include)]
        public string Resource { get; set; }

        /// <summary>
        /// 第三方系统的唯一标识符，意义只对发送者本身有效。
        /// </summary>
        [JsonProperty(PropertyName = "sendNo", NullValueHandling = NullValueHandling.Ignore)]
        public string SendNo { get; set; }

        /// <summary>
        /// Video has no summary, but like OnLineFile it is left out of the JSON while null.
        /// </summary>
        [JsonProperty(PropertyName = "video", NullValueHandling = NullValueHandling.Ignore)]
        public VideoVo Video { get; set; }

    }
}
