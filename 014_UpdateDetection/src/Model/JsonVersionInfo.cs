/*
 * Dependent system's version reply; Version is read only when Status is 1.
 */
using System.Runtime.Serialization;

namespace UpdateDetection.Model
{
    /// <summary>
    /// 依赖系统的版本号，Status 为 1 时成功
    /// </summary>
    [DataContract]
    internal class JsonVersionInfo
    {
        [DataMember(Name = "status")]
        public int Status { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }
    }
}
