/*
 * Carries a document's metadata and its attached files for submission as JSON. Each DataMember
 * Name fixes the camelCase key, so a property can be renamed but its Name string must stay as the
 * receiver expects it. AttachInfo objects nest inside the attachmentList array, one per uploaded
 * file, so one document posts as a single object holding all its attachments.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace Reloader.JsonModel
{
    /// <summary>
    /// 提交至LMS的文档资源元数据
    /// </summary>
    [DataContract]
    [Description("提交至LMS的文档资源")]
    public class Json_DocumentLms
    {
        [DataMember(Name = "id")]
        [Description("元数据ID,为空时表示新添加")]
        public string Id { get; set; }

        /// <summary>
        /// VisitorsPerm is the only numeric member of the document itself; every other member
        /// except the attachment list is a string.
        /// </summary>
        [DataMember(Name = "visitorsPerm")]
        public int VisitorsPerm { get; set; }

        [DataMember(Name = "applySchool")]
        public string ApplySchool { get; set; }

        [DataMember(Name = "applyEducation")]
        public string ApplyEducation { get; set; }

        /// <summary>
        /// Serialized as an array of objects keyed fsAttachId, name, size and suffixName.
        /// </summary>
        [DataMember(Name = "attachmentList")]
        public List<AttachInfo> AttachmentList { get; set; }

        [DataMember(Name = "specialtyCourseId")]
        public string SpecialtyCourseId { get; set; }

        [DataMember(Name = "contributory")]
        public string Contributory { get; set; }

        [DataMember(Name = "contributoryUnit")]
        public string ContributoryUnit { get; set; }

        [DataMember(Name = "applyCourse")]
        public string ApplyCourse { get; set; }

        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "keyword")]
        public string Keyword { get; set; }

        [DataMember(Name = "resourceTypeId")]
        public string ResourceTypeId { get; set; }

        /// <summary>
        /// The key is spelled materiaTypeId and must stay so, even if the property is renamed.
        /// </summary>
        [DataMember(Name = "materiaTypeId")]
        public string MateriaTypeId { get; set; }

        [DataMember(Name = "contentDesc")]
        public string ContentDesc { get; set; }

        [DataMember(Name = "applyArea")]
        public string ApplyArea { get; set; }

        [DataMember(Name = "userId")]
        public string UserId { get; set; }
    }

    /// <summary>
    /// 文档的附件: 文件服务上的ID、文件名、大小、扩展名
    /// </summary>
    [DataContract]
    public class AttachInfo
    {
        [DataMember(Name = "fsAttachId")]
        public string FsAttachId { get; set; }

        [DataMember(Name = "name")]
        public string Name { get; set; }

        /// <summary>
        /// A long, so sizes above 2 GB fit without overflow.
        /// </summary>
        [DataMember(Name = "size")]
        public long Size { get; set; }

        [DataMember(Name = "suffixName")]
        public string SuffixName { get; set; }
    }
}
