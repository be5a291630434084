using System.Collections.Generic;
using Newtonsoft.Json;

namespace WelriLix.Common.Receive
{
    /// <summary>
    /// Describes the text formatting sent with a message. FontSize is an int, so a missing value
    /// reads as 0.
    /// </summary>
    public class FontStyleInfo
    {
        /// <summary>
        /// 文字前景色
        /// </summary>
        [JsonProperty("foreground")]
        public string Foreground { get; set; }

        /// <summary>
        /// 文字下划线
        /// </summary>
        [JsonProperty("isUnderline")]
        public bool IsUnderline { get; set; }

        /// <summary>
        /// 文字斜体
        /// </summary>
        [JsonProperty("isItalic")]
        public bool IsItalic { get; set; }

        /// <summary>
        /// 文字粗体
        /// </summary>
        [JsonProperty("isBold")]
        public bool IsBold { get; set; }

        /// <summary>
        /// 文字大小
        /// </summary>
        [JsonProperty("fontSize")]
        public int FontSize { get; set; }

        /// <summary>
        /// 字体
        /// </summary>
        [JsonProperty("fontFamily")]
        public string FontFamily { get; set; }
    }

    /// <summary>
    /// 离线消息
    /// </summary>
    public class JsonOfflineMessage
    {
        /// <summary>
        /// 消息
        /// </summary>
        [JsonProperty("messageList")]
        public List<OfflineMessage> MessageList;

        /// <summary>
        /// 消息总数
        /// </summary>
        [JsonProperty("total")]
        public string Total;
    }

    /// <summary>
    /// Every field is a string, sendTime included, so nothing is parsed while reading the reply.
    /// Format checks are up to the code that consumes it.
    /// </summary>
    public class OfflineMessage
    {
        /// <summary>
        /// 发送时间 yyyy-MM-dd hh:mm:ss
        /// </summary>
        [JsonProperty("sendTime")]
        public string SendTime
        {
            get;
            set;
        }

        /// <summary>
        /// 消息类型   
        /// </summary>
        [JsonProperty("type")]
        public string Type
        {
            get;
            set;
        }

        /// <summary>
        /// 发送方用户号
        /// </summary>
        [JsonProperty("from")]
        public string from
        {
            get;
            set;
        }

        /// <summary>
        /// 消息体
        /// </summary>
        [JsonProperty("body")]
        public string Body
        {
            get;
            set;
        }

        /// <summary>
        /// 即使是单聊，主动断线重连，也会存在群聊,没有下划线的为单聊,以new了两个对象来存储数据 不知道为什么
        /// </summary>
        [JsonProperty("subject")]
        public string Subject
        {
            // Group messages come in here as well as one-to-one ones. The comment above tells them
            // apart by whether the subject has an underscore.
            get;
            set;
        }

        /// <summary>
        /// 接受方用户号
        /// </summary>
        [JsonProperty("recipient")]
        public string Recipient
        {
            // For group messages this may hold the group rather than a user; the type field is
            // what tells them apart.
            get;
            set;
        }
    }
}
