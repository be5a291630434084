/*
 * ThirdMessageData extends the chat message with fields from an outside system: receiver, message
 * type, terminal, message ids, system and module data, links and urgency. Its yes/no flags go
 * through BoolConverter, so they travel as 1 or 0. ThirdReadDataModel carries a reader id with
 * message ids grouped by message type.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.Common.Receive.msginfo
{
    /// <summary>
    /// System.ComponentModel.DefaultValue does not set the property. MessageType still starts as
    /// the enum's zero value unless the serializer is told to populate defaults.
    /// </summary>
    public class ThirdMessageData : ClientMessageData, IThirdMessage
    {
        /// <summary>
        /// 接收人通讯号，群组消息请传-1️，以便在聊天记录表回写recipient 字段
        /// </summary>
        [JsonProperty("recevier")]
        public string Recevier { get; set; }

        /// <summary>
        /// 消息类型
        /// </summary>
        [JsonProperty("messageType")]
        [System.ComponentModel.DefaultValue(ThirdMessageType.None)]
        public ThirdMessageType MessageType { get; set; }

        /// <summary>
        /// 终端类型：默认1
        /// </summary>
        [JsonProperty("sourceTerminal")]
        [System.ComponentModel.DefaultValue(SourceTerminalType.Drareren)]
        public SourceTerminalType SourceTerminal { get; set; }

        /// <summary>
        /// 如果为false:客户端直接发送，如果为true,则服务端推送。
        /// </summary>
        [JsonProperty("action")]
        [System.ComponentModel.DefaultValue(false)]
        public bool? Action { get; set; }

        /// <summary>
        /// 数组中存放消息id号，该字段会替代原来对应的msgId字段。
        /// 如果该字段有值，则最后一个元素为最近的一条会话消息记录
        /// </summary>
        [JsonProperty("msgIdList")]
        public List<string> MsgIdList { get; set; }

        /// <summary>
        /// 消息Id [旧版]
        /// </summary>
        [JsonProperty("msgId")]
        public string MsgId { get; set; }

        /// <summary>
        /// 系统ID
        /// </summary>
        [JsonProperty("systemId")]
        public string SystemId { get; set; }

        /// <summary>
        /// 系统名称
        /// </summary>
        [JsonProperty("systemName")]
        public string SystemName { get; set; }

        /// <summary>
        /// 内容url超链接
        /// </summary>
        [JsonProperty("url")]
        public string Url { get; set; }
        /// <summary>
        /// 详情快照
        /// </summary>
        [JsonProperty("isUpdate")]
        [JsonConverter(typeof(BoolConverter))]
        public bool? IsUpdate { get; set; }
        /// <summary>
        /// 是否带图片 :1-true,0-false
        /// </summary>
        [JsonProperty("hasPic")]
        [JsonConverter(typeof(BoolConverter))]
        public bool? HasPic { get; set; }

        /// <summary>
        /// 模块ID
        /// </summary>
        [JsonProperty("moduleId")]
        public string ModuleId { get; set; }

        /// <summary>
        /// 模块Name
        /// </summary>
        [JsonProperty("moduleName")]
        public string ModuleName { get; set; }

        /// <summary>
        /// 详情快照跳转模块数据
        /// </summary>
        [JsonProperty("moduleData")]
        public object ModuleData { get; set; }

        /// <summary>
        /// 是否携带附件消息
        /// </summary>
        [JsonProperty("hasAttachment")]
        [JsonConverter(typeof(BoolConverter))]
        public bool? HasAttachment { get; set; }


        /// <summary>
        /// These four properties have no JsonProperty, so Newtonsoft uses the property names as
        /// keys.
        /// </summary>
        public IChatMessageModel NoticeMessageModel { get; set; }

        public string Subject { get; set; }

        public string Mtime { get; set; }
        public string SourceMessage { get; set; }
        /// <summary>
        /// 原始信息的url
        /// </summary>
        [JsonProperty("urlToSource")]
        public string UrlToSource { get; set; }
        /// <summary>
        /// 原始信息的url类型
        /// 1,本系统,2外系统
        /// </summary>
        [JsonProperty("urlType")]
        public int? UrlType { get; set; }

        /// <summary>
        /// 紧急程度
        /// 1,一般 2,紧急
        /// </summary>
        [JsonProperty("emDegree")]
        public int? EmDegree { get; set; }


    }

    /// <summary>
    /// Maps bools to 1 and 0 when writing and reads only "1" back as true.
    /// </summary>
    public class BoolConverter : JsonConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Writes true as 1 and anything else as 0.
            writer.WriteValue((bool)value == true ? 1 : 0);
        }

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
        {
            // Uses the token's text, so an integer 1 and a string "1" both read as true. A JSON
            // true gives "True" and reads as false, and 0, "0" or null read as false rather than
            // null.
            string val = reader.Value?.ToString();
            return val == "1";
        }

        /// <summary>
        /// CanConvert only matters when the converter is registered in the serializer settings.
        /// Through the JsonConverter attribute it is applied to the property directly.
        /// </summary>
        public override bool CanConvert(System.Type objectType)
        {
            return objectType == typeof(bool);
        }
    }

    /// <summary>
    /// The reader's id arrives under readerId and is stored as UserNo.
    /// </summary>
    public class ThirdReadDataModel
    {
        /// <summary>
        /// 读取者Id
        /// </summary>
        [JsonProperty("readerId")]
        public string UserNo { get; set; }

        /// <summary>
        /// 自定义类型消息
        /// </summary>
        [JsonProperty("msgArr")]
        public List<ThirdReadDataTypeModel> Datas { get; set; }
    }

    /// <summary>
    /// 自定义类型消息
    /// </summary>
    public class ThirdReadDataTypeModel
    {
        [JsonProperty("messageType")]
        public ThirdMessageType MessageType { get; set; }

        /// <summary>
        /// Here the msgId key holds a list of ids, while ThirdMessageData's msgId is a single
        /// string.
        /// </summary>
        [JsonProperty("msgId")]
        public List<string> MsgIds { get; set; }
    }
}
