/*
 * Latest-version reply from the second update source; the JSON keys are the camelCase names given
 * in each DataMember.
 */
using System.Runtime.Serialization;

namespace UpdateDetection.Model
{
    /// <summary>
    /// Drareren 的最新版本信息
    /// </summary>
    [DataContract]
    internal class JsonUpdateInfoOfDrareren
    {
        [DataMember(Name = "productVersion")]
        public string ProductVersion { get; set; }

        [DataMember(Name = "publishTime")]
        public string PublishTime { get; set; }

        [DataMember(Name = "changeNote")]
        public string ChangeNote { get; set; }

        /// <summary>
        /// This FileSize is text here, unlike the long FileSize of JsonUpdateResult, so the
        /// server's value is not parsed.
        /// </summary>
        [DataMember(Name = "fileSize")]
        public string FileSize { get; set; }

        /// <summary>
        /// 为 true 时 DownloadUrl 是完整地址，否则 SubUrl 接在服务地址后
        /// </summary>
        [DataMember(Name = "isCenterUrl")]
        public bool IsCenterUrl { get; set; }

        /// <summary>
        /// Read as a complete address only when IsCenterUrl is true; otherwise SubUrl is used.
        /// </summary>
        [DataMember(Name = "downloadUrl")]
        public string DownloadUrl { get; set; }

        [DataMember(Name = "subUrl")]
        public string SubUrl { get; set; }
    }
}
