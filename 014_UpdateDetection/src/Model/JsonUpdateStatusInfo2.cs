/*
 * Envelope of the second update source's reply, with status kept as a plain int.
 */
using System.Runtime.Serialization;

namespace UpdateDetection.Model
{
    /// <summary>
    /// Drareren 返回的更新信息：-3 没有数据，-4 其它错误，1 成功
    /// </summary>
    [DataContract]
    internal class JsonUpdateStatusInfo2
    {
        [DataMember(Name = "status")]
        public int Status { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "result")]
        public JsonUpdateInfoOfDrareren Result { get; set; }
    }
}
