/*
 * Parameters handed to Update.exe as a data contract. No DataMember names are given, so the JSON
 * keys are the property names exactly.
 */
using System.Runtime.Serialization;

namespace UpdateDetection.Model
{
    /// <summary>
    /// 传给 Update.exe 的参数
    /// </summary>
    [DataContract]
    internal class DownloadArg
    {
        [DataMember]
        public long FileSize { get; set; }

        [DataMember]
        public string StartName { get; set; }

        [DataMember]
        public string DownloadUrl { get; set; }

        [DataMember]
        public string ProductCode { get; set; }

        [DataMember]
        public string ProVersionCode { get; set; }

        [DataMember]
        public string DependProductCode { get; set; }

        [DataMember]
        public string DependProVersionCode { get; set; }
    }
}
