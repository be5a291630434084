/*
 * Maps a flat JSON response into three string members, id, result and msg, keyed by their exact
 * property names.
 */
using System.Runtime.Serialization;

namespace Reloader.JsonModel
{
    // JSON 响应的根对象是 LoFsResult 类型
    [DataContract]
    public class LoFsResult
    {
        [DataMember]
        public string id { get; set; }

        [DataMember]
        public string result { get; set; }

        [DataMember]
        public string msg { get; set; }
    }
}
