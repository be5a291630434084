/*
 * Defines the reply to an upload. Json_LoUploadResult carries an overall status and message, plus
 * a list of LoUploadResult entries. Each entry pairs a server id with a reloaderId, the same two
 * keys that Json_LoLms2 sends, together with a result code and a message.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Reloader.JsonModel
{
    //返回对象
    [DataContract]
    [Description("返回对象")]
    public class LoUploadResult
    {
        [DataMember]
        [Description("")]
        public string id { get; set; }
        [DataMember]
        [Description("")]
        public string reloaderId { get; set; }
        [DataMember]
        [Description("")]
        public string result { get; set; }
        [DataMember]
        [Description("")]
        public string msg { get; set; }
    }


    [DataContract]
    public class Json_LoUploadResult
    {
        [DataMember]
        public string message { get; set; }
        [DataMember]
        public int status { get; set; }
        [DataMember]
        public List<LoUploadResult> result { get; set; }
    }
}
