/*
 * Envelope of the update service's reply: a status deserialized into JsonUpdateStatus, a message,
 * and the version result.
 */
using System.Runtime.Serialization;
using UpdateDetection.Enum;

namespace UpdateDetection.Model
{
    /// <summary>
    /// 云中心返回的更新信息
    /// </summary>
    [DataContract]
    internal class JsonUpdateStatusInfo
    {
        [DataMember(Name = "status")]
        public JsonUpdateStatus Status { get; set; }

        [DataMember(Name = "message")]
        public string Message { get; set; }

        [DataMember(Name = "result")]
        public JsonUpdateResult Result { get; set; }
    }
}
