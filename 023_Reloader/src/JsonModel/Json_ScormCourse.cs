/*
 * Defines the JSON shape for submitting one SCORM course. Json_ScormCourse carries a command code
 * and the course id, then nests the course metadata in LMS_SCORM_COURSE_JSON and the table of
 * contents as a single root LMS_SCORM_CHAPTER_JSON. The chapter type refers to itself through
 * childs, so the contents form a tree of any depth, and its nodes can point at knowledge items
 * through knowleageId. Only [DataMember] properties are written, each under its exact property
 * name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Reloader.JsonModel
{
    [DataContract]
    [Description("提交至LMS的单个SCORM课件")]
    public class Json_ScormCourse
    {
        [DataMember]
        [Description("操作命令,'00'表示新增加，'11'表示全部更新，'10'表示只更新课件元数据，'01'表示只更新课件章节目录")]
        public string command { get; set; }

        [DataMember]
        [Description("主键,服务端生成SCORM课件ID,如果是更新操作，该项非空，如果是增加操作，需返回该值")]
        public string scormCourseID { get; set; }

        [DataMember]
        [Description("SCORM课件元数据")]
        public LMS_SCORM_COURSE_JSON scormVo { get; set; }

        /// <summary>
        /// This is a single object, not a list, so every top-level chapter has to hang under one
        /// root node.
        /// </summary>
        [DataMember]
        [Description("SCORM课件章节目录")]
        public LMS_SCORM_CHAPTER_JSON chapterVo { get; set; }
    }

    [DataContract]
    [Description("SCORM课件元数据")]
    public class LMS_SCORM_COURSE_JSON
    {
        [DataMember]
        [Description("标题（SCORM课件名称）")]
        public string title { get; set; }

        [DataMember]
        [Description("所属专业-课程")]
        public string lmsSpecialtyCourseId { get; set; }

        [DataMember]
        [Description("关键字")]
        public string keyWord { get; set; }

        [DataMember]
        [Description("描述")]
        public string description { get; set; }

        [DataMember]
        [Description("语种")]
        public byte languageType { get; set; }

        [DataMember]
        [Description("上传者")]
        public string creatorPlatformSysUserId { get; set; }

        [DataMember]
        [Description("上传时间")]
        public string uploadTime { get; set; }

        [DataMember]
        [Description("贡献者")]
        public string contributor { get; set; }

        [DataMember]
        [Description("贡献单位")]
        public string contributorUnit { get; set; }

        /// <summary>
        /// The suitabler code is a byte here but an int in the knowledge metadata types. The same
        /// code serializes as the same JSON number either way, but a byte cannot hold values above
        /// 255.
        /// </summary>
        [DataMember]
        [Description("适用者 (1,幼儿教育),(2,初等教育(小学一年级)),(3,初等教育(小学二年级))," +
                     "(4,中等教育(初中一年级)),(5,中等职业教育),(6,高等职业教育),(7,专科教育),(8,本科教育)," +
                     "(9,硕士教育),(10,继续教育)")]
        public byte suitabler { get; set; }

        [DataMember]
        [Description("适用课程")]
        public string suitableCourse { get; set; }

        [DataMember]
        [Description("适用地区")]
        public string suitableArea { get; set; }

        [DataMember]
        [Description("适用学历层次")]
        public string suitableDegree { get; set; }

        [DataMember]
        [Description("适用学校类型")]
        public string suitableSchoolType { get; set; }

        [DataMember]
        [Description("其它平台要求")]
        public string otherRequired { get; set; }

        [DataMember]
        [Description("学习要求")]
        public string teachRequired { get; set; }

        [DataMember]
        [Description("版本与限制")]
        public string versionLimit { get; set; }

        [DataMember]
        [Description("终端用户类型 枚举值 JS(1,教师), ZZ(2,作者),XXZ(3,学习者),GLZ(4,管理者)")]
        public byte userType { get; set; }

        [DataMember]
        [Description("文件大小")]
        public string fileSize { get; set; }
    }

    [DataContract]
    [Description("SCORM课件章节目录")]
    public class LMS_SCORM_CHAPTER_JSON
    {
        [DataMember]
        [Description("章节名称")]
        public string name { get; set; }

        [DataMember]
        [Description("关联知识点积件ID")]
        public string knowleageId { get; set; }

        /// <summary>
        /// A double can hold fractional positions, such as 1.5 between 1 and 2. Nothing in these
        /// types sorts childs by this value, so list order and sequence can disagree.
        /// </summary>
        [DataMember]
        [Description("排序号")]
        public double sequence { get; set; }

        /// <summary>
        /// Leaf chapters may leave childs null, which is written as JSON null. Without reference
        /// preservation, DataContractSerializer throws if a node appears among its own descendants,
        /// so the tree has to stay acyclic.
        /// </summary>
        [DataMember]
        [Description("子章节集合")]
        public List<LMS_SCORM_CHAPTER_JSON> childs { get; set; }
    }
}
