/*
 * Installer file metadata nested in the update result as fileDataMetaTempVo.
 */
using System.Runtime.Serialization;

namespace UpdateDetection.Model
{
    /// <summary>
    /// 安装包文件
    /// </summary>
    [DataContract]
    internal class JsonFileData
    {
        [DataMember(Name = "size")]
        public long Size { get; set; }

        [DataMember(Name = "serverFilePath")]
        public string ServerFilePath { get; set; }
    }
}
