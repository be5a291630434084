/*
 * Defines a second, wider JSON shape for submitting a SCORM course. Json_ScormCourse2 has the same
 * envelope as Json_ScormCourse but nests LMS_SCORM_COURSE2 as metadata. That type adds its own
 * scormCourseID and the visitor, source, assembly, featured-status and counter fields. The root
 * chapter is LMS_SCORM_CHAPTER2, but its childs are LMS_SCORM_CHAPTER_JSON nodes, which declare
 * the same four data members, so every level of the tree serializes to the same JSON shape.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Reloader.JsonModel
{
    [DataContract]
    [Description("提交至LMS的单个SCORM课件")]
    public class Json_ScormCourse2
    {
        [DataMember]
        [Description("操作命令,'00'表示新增加，'11'表示全部更新，'10'表示只更新课件元数据，'01'表示只更新课件章节目录")]
        public string command { get; set; }

        [DataMember]
        [Description("主键,服务端生成SCORM课件ID,如果是更新操作，该项非空，如果是增加操作，需返回该值")]
        public string scormCourseID { get; set; }

        [DataMember]
        [Description("SCORM课件元数据")]
        public LMS_SCORM_COURSE2 scormVo { get; set; }

        [DataMember]
        [Description("SCORM课件章节目录")]
        public LMS_SCORM_CHAPTER2 chapterVo { get; set; }
    }

    [DataContract]
    [Description("SCORM课件元数据")]
    public class LMS_SCORM_COURSE2
    {
        /// <summary>
        /// This id sits inside the metadata, alongside the envelope's own scormCourseID. Nothing in
        /// these types keeps the two values equal.
        /// </summary>
        [DataMember]
        [Description("V7 SCORM课件ID")]
        public string scormCourseID { get; set; }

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

        /// <summary>
        /// This and the other 1/0 flags below are plain ints, so any other integer passes through
        /// unchecked in both directions.
        /// </summary>
        [DataMember]
        [Description("游客是否允许访问 1允许 0不允许")]
        public int canVisit { get; set; }

        [DataMember]
        [Description("缩略图DFSID")]
        public string fsThumbId { get; set; }

        [DataMember]
        [Description("是本地还是云端 0 本地 1云端")]
        public int sourceType { get; set; }

        [DataMember]
        [Description("游客是否允许下载 1允许 0不允许")]
        public int canDownload { get; set; }

        [DataMember]
        [Description("组装方式1自主组织2原课件包")]
        public int assembleType { get; set; }

        [DataMember]
        [Description("是否是精品 1是 0否")]
        public int isEssence { get; set; }

        [DataMember]
        [Description("精品设置时间")]
        public DateTime boutiqueTime
        {
            // DateTime equality compares ticks and ignores Kind, so the default value and a
            // MinValue of any Kind all match. For example, an object read from JSON without
            // boutiqueTime holds MinValue with Unspecified kind, because DataContractSerializer
            // skips initializers, yet it reads back as MinValue with Utc kind. Any other value is
            // returned with its Kind unchanged.
            get { return _boutiqueTime == DateTime.MinValue ? DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc) : _boutiqueTime; }
            set { _boutiqueTime = value; }
        }

        /// <summary>
        /// The backing field is left at default(DateTime) rather than initialized, because the
        /// getter handles the MinValue case on every read, including after deserialization.
        /// </summary>
        private DateTime _boutiqueTime;

        [DataMember]
        [Description("是否删除")]
        public int isDel { get; set; }

        [DataMember]
        [Description("下载次数")]
        public int downloadNumber { get; set; }

        [DataMember]
        [Description("浏览次数")]
        public int browseNumber { get; set; }

        [DataMember]
        [Description("收藏次数")]
        public int collectionNumber { get; set; }
    }

    [DataContract]
    [Description("SCORM课件章节目录")]
    public class LMS_SCORM_CHAPTER2
    {
        [DataMember]
        [Description("章节名称")]
        public string name { get; set; }

        [DataMember]
        [Description("关联知识点积件ID")]
        public string knowleageId { get; set; }

        [DataMember]
        [Description("排序号")]
        public double sequence { get; set; }

        /// <summary>
        /// The childs list is typed as LMS_SCORM_CHAPTER_JSON, not LMS_SCORM_CHAPTER2, so every
        /// node below the root uses the first course model's chapter type. Changing the members of
        /// one chapter type without the other would make root and child nodes serialize
        /// differently.
        /// </summary>
        [DataMember]
        [Description("子章节集合")]
        public List<LMS_SCORM_CHAPTER_JSON> childs { get; set; }
    }
}
