/*
 * Defines the JSON shape for uploading one knowledge item. Json_LoLms2 is the envelope: it holds a
 * command code, the server-side id and the local reloaderId, and nests one LMS_SCORM_KNOWLEAGE2
 * with the item's metadata. Both classes are DataContract types, so a DataContract serializer
 * writes and reads exactly the [DataMember] properties, each under its C# property name. Renaming
 * a property therefore changes the JSON key the other side expects, and that includes misspelled
 * names such as knowleageVo or infoProvader.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace Reloader.JsonModel
{
    [DataContract]
    [Description("上传的知识点积件")]
    public class Json_LoLms2
    {
        [DataMember]
        [Description("操作命令,'00'表示新增加，'11'表示全部更新")]
        public string command { get; set; }

        [DataMember]
        [Description("LMS单个知识点积件ID,如果是更新操作，该项非空，如果是增加操作，需返回该值")]
        public string id { get; set; }

        [DataMember]
        [Description("单个知识点积件ReloaderID")]
        public string reloaderId { get; set; }

        [DataMember]
        [Description("单个知识点积件元数据")]
        public LMS_SCORM_KNOWLEAGE2 knowleageVo { get; set; }
    }

    [DataContract]
    [Description("知识点积件元数据")]
    public class LMS_SCORM_KNOWLEAGE2
    {
        [DataMember]
        [Description("标题（知识点内容标题）")]
        public string title { get; set; }

        [DataMember]
        [Description("知识点入口文件名")]
        public string indexUrl { get; set; }

        [DataMember]
        [Description("入口文件的KEY")]
        public string itemRef { get; set; }

        [DataMember]
        [Description("所属专业-课程")]
        public string lmsSpecialtyCourseId { get; set; }

        [DataMember]
        [Description("关键字")]
        public string keyWord { get; set; }

        [DataMember]
        [Description("描述")]
        public string description { get; set; }

        /// <summary>
        /// The byte type limits the language code to 0–255. A larger number in incoming JSON makes
        /// deserialization fail instead of wrapping around.
        /// </summary>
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
        public string infoProvader { get; set; }

        [DataMember]
        [Description("贡献单位")]
        public string infoProvaderOrg { get; set; }

        [DataMember]
        [Description("适用课程")]
        public string suitableCourse { get; set; }

        [DataMember]
        [Description("适用者 (1,幼儿教育),(2,初等教育(小学一年级)),(3,初等教育(小学二年级))," +
                     "(4,中等教育(初中一年级)),(5,中等职业教育),(6,高等职业教育),(7,专科教育),(8,本科教育)," +
                     "(9,硕士教育),(10,继续教育)")]
        public int suitabler { get; set; }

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
        [Description("交互类型 系统枚举值  ACTIVE(1,主动型),EXPOS(2,解说型), MIXED(3,混合型);")]
        public int interactiveType { get; set; }

        [DataMember]
        [Description("交互程度 系统枚举值 VERYLOW(1,很低),LOW(2,低),MID(3,中), HIGH(4,高), VERYHIGH(5,很高);")]
        public int interactiveDegree { get; set; }

        [DataMember]
        [Description("难度")]
        public int difficulty { get; set; }

        [DataMember]
        [Description("覆盖范围")]
        public string coverage { get; set; }

        [DataMember]
        [Description("持续学习时间")]
        public int durationLearningTime { get; set; }

        [DataMember]
        [Description("典型学习时间")]
        public int typicalLearningTime { get; set; }

        [DataMember]
        [Description("学习资源类型外键")]
        public string resourceTypeId { get; set; }

        [DataMember]
        [Description("文件大小")]
        public string fileSize { get; set; }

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

        /// <summary>
        /// The field starts as DateTime.MinValue marked Utc only when the object is built with new.
        /// DataContractSerializer runs no constructors or field initializers when deserializing, so
        /// an object read from JSON without boutiqueTime holds default(DateTime), whose Kind is
        /// Unspecified. With DataContractJsonSerializer, a Local or Unspecified value is converted
        /// to UTC before writing. For MinValue in a time zone ahead of UTC, that conversion falls
        /// below DateTime's range and the serializer throws. A Utc kind skips the conversion.
        /// </summary>
        private DateTime _boutiqueTime = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);

        [DataMember]
        [Description("精品设置时间")]
        public DateTime boutiqueTime { get { return _boutiqueTime; } set { _boutiqueTime = value; } }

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
}
