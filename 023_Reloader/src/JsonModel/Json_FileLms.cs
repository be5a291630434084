/*
 * Defines two data contracts: a document-resource record and a reply. Only members marked
 * DataMember are serialized. The Description attributes repeat each member's label so it can be
 * read through reflection. Every field of the record is a string, including the upload time, so no
 * format is checked here. The reply carries a message, an integer status and a string result.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
namespace Reloader.JsonModel
{
    /// <summary>
    /// 上传的文档资源
    /// </summary>
    [DataContract]
    [Description("上传的文档资源")]
    public class Json_FileLms
    {
        /// <summary>
        /// 操作命令,'00'表示新增加，'11'表示全部更新，'10'表示只更新元数据，'01'表示只更新网站文件
        /// </summary>
        [DataMember]
        [Description("操作命令,'00'表示新增加，'11'表示全部更新，'10'表示只更新元数据，'01'表示只更新网站文件")]
        public string command { get; set; }
        /// <summary>
        /// 主键,服务端生成文档资源ID,如果是更新操作，该项非空，如果是增加操作，需返回该值
        /// </summary>
        [DataMember]
        [Description("主键,服务端生成文档资源ID,如果是更新操作，该项非空，如果是增加操作，需返回该值")]
        public string id { get; set; }
        /// <summary>
        /// Labelled as the foreign key to the learning resource type, and kept as a string id like
        /// the primary key.
        /// </summary>
        [DataMember]
        [Description("学习资源类型外键")]
        public string resourceTypeId { get; set; }
        /// <summary>
        /// 素材种类
        /// </summary>
        [DataMember]
        [Description("素材种类")]
        public string materialType { get; set; }
        /// <summary>
        /// 标题（文档资源名称）
        /// </summary>
        [DataMember]
        [Description("标题（文档资源名称）")]
        public string title { get; set; }
        [DataMember]
        [Description("描述")]
        public string description { get; set; }
        /// <summary>
        /// Labelled as the owning specialty and course, held together in one string id.
        /// </summary>
        [DataMember]
        [Description("所属专业-课程")]
        public string specialtyCourseId { get; set; }
        [DataMember]
        [Description("关键字")]
        public string keyword { get; set; }
        /// <summary>
        /// Labelled as the uploader's ID, separate from the contributor fields below.
        /// </summary>
        [DataMember]
        [Description("上传者ID")]
        public string userId { get; set; }
        /// <summary>
        /// 上传时间
        /// </summary>
        [DataMember]
        [Description("上传时间")]
        public string uploadTime { get; set; }
        /// <summary>
        /// 贡献者
        /// </summary>
        [DataMember]
        [Description("贡献者")]
        public string contributory { get; set; }
        [DataMember]
        [Description("贡献单位")]
        public string contributoryUnit { get; set; }
        [DataMember]
        [Description("适用地区")]
        public string suitableArea { get; set; }
        [DataMember]
        [Description("适用学历层次")]
        public string suitableDegree { get; set; }
        /// <summary>
        /// Like the other suitability fields, this is a free string with no validation here.
        /// </summary>
        [DataMember]
        [Description("适用学校类型")]
        public string suitableSchoolType { get; set; }
        [DataMember]
        [Description("适用课程")]
        public string applyCourse { get; set; }
        /// <summary>
        /// 缩略图附件ID
        /// </summary>
        [DataMember]
        [Description("缩略图附件ID")]
        public string fsThumbId { get; set; }
    }
    /// <summary>
    /// 返回结果
    /// </summary>
    [DataContract]
    public class Json_FileLmsResult
    {
        [DataMember]
        public string message { get; set; }
        /// <summary>
        /// As an int with no default set, it stays 0 when the serialized input omits it.
        /// </summary>
        [DataMember]
        public int status { get; set; }
        /// <summary>
        /// A plain string payload, so any structure inside it must be parsed by the caller.
        /// </summary>
        [DataMember]
        public string result { get; set; }
    }
}
