/*
 * Latest-version details from the update service, nested as the result of JsonUpdateStatusInfo.
 */
using System.Runtime.Serialization;

namespace UpdateDetection.Model
{
    /// <summary>
    /// 最新版本信息
    /// </summary>
    [DataContract]
    internal class JsonUpdateResult
    {
        [DataMember(Name = "isMustUpdate")]
        public bool IsMustUpdate { get; set; }

        [DataMember(Name = "publishTime")]
        public string PublishTime { get; set; }

        /// <summary>
        /// The JSON key must match the server's spelling exactly, including "newes".
        /// </summary>
        [DataMember(Name = "newesProVersionCode")]
        public string NewesProVersionCode { get; set; }

        [DataMember(Name = "changeNote")]
        public string ChangeNote { get; set; }

        /// <summary>
        /// A JSON number; the installer size in the nested FileDataMetaTempVo is reported
        /// separately.
        /// </summary>
        [DataMember(Name = "fileSize")]
        public long FileSize { get; set; }

        [DataMember(Name = "attachmentId")]
        public string AttachmentId { get; set; }

        [DataMember(Name = "fileDataMetaTempVo")]
        public JsonFileData FileDataMetaTempVo { get; set; }
    }
}
