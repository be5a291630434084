/*
 * Describes a folder tree for the file service as nested JSON. The root object carries the
 * command, the ID, the uploader and one root directory. Each directory lists its files and its
 * child directories, so any depth is reached by recursing through dirVOList. No DataMember gives a
 * Name, so each JSON key is the property name exactly, and renaming a property changes the wire
 * format.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Reloader.JsonModel
{
    /// <summary>
    /// 提交至FS的知识点(或网站)文件目录结构
    /// </summary>
    [DataContract]
    [Description("提交至FS的知识点文件目录结构")]
    public class Json_LoFs
    {
        [DataMember]
        [Description("操作命令,'00'表示新增加")]
        public string command { get; set; }

        [DataMember]
        [Description("LMS返回的知识点(网站)ID")]
        public string id { get; set; }

        [DataMember]
        [Description("上传者")]
        public string userName { get; set; }

        [DataMember]
        [Description("根目录")]
        public FILE_DIR_JSON knowleageDir { get; set; }
    }

    /// <summary>
    /// 目录: 目录名、其下文件与子目录
    /// </summary>
    [DataContract]
    [Description("目录")]
    public class FILE_DIR_JSON
    {
        [DataMember]
        public string dirName { get; set; }

        [DataMember]
        public List<FILE_DATA_META_SOURCE_JSON> sourceVOList { get; set; }

        /// <summary>
        /// A folder "img" under the root appears as knowleageDir.dirVOList[0] with dirName "img".
        /// </summary>
        [DataMember]
        public List<FILE_DIR_JSON> dirVOList { get; set; }
    }

    /// <summary>
    /// 目录下的一个文件及其在文件服务上的映射ID
    /// </summary>
    [DataContract]
    [Description("文件")]
    public class FILE_DATA_META_SOURCE_JSON
    {
        [DataMember]
        public string fileName { get; set; }

        [DataMember]
        public string fileUrlMappingId { get; set; }

        [DataMember]
        public string serverGroupName { get; set; }

        [DataMember]
        public long size { get; set; }

        [DataMember]
        public string basePath { get; set; }
    }
}
