/*
 * Defines knowledge-item metadata with the same data members as LMS_SCORM_KNOWLEAGE2 from title
 * through fsThumbId, plus a knowleageType string. The upper-case properties that follow carry no
 * [DataMember]. In a [DataContract] class, a DataContract serializer writes and reads only marked
 * members, so SOURCE_TYPE through COLLECTION_NUMBER never appear in the JSON and exist only on the
 * object in memory. LMS_SCORM_KNOWLEAGE2, by contrast, sends the same kinds of values as camelCase
 * data members.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;


namespace Reloader.JsonModel
{
    [DataContract]
    [Description("知识点积件元数据")]
    public class LMS_SCORM_KNOWLEAGE_JSON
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
        /// As in LMS_SCORM_KNOWLEAGE2, a byte limits the code to 0–255, and a larger incoming
        /// number fails deserialization.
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

        /// <summary>
        /// This is a free-form string. The description names sco and asset, but nothing here
        /// restricts the value to those two.
        /// </summary>
        [DataMember]
        [Description("知识点类型sco或asset")]
        public string knowleageType { get; set; }

        /// <summary>
        /// SOURCE_TYPE is not a data member. A value set here is dropped when the object is
        /// serialized, and deserializing leaves it at 0 whatever the JSON holds. The same applies
        /// to every upper-case property below.
        /// </summary>
        [Description("是本地还是云端 0 本地 1云端")]
        public int SOURCE_TYPE { get; set; }

        [Description("游客是否允许下载 1允许 0不允许")]
        public int CAN_DOWNLOAD { get; set; }
        [Description("组装方式1自主组织2原课件包")]
        public int ASSEMBLE_TYPE { get; set; }

        [Description("是否是精品 1是 0否")]
        public int IS_ESSENCE { get; set; }

        /// <summary>
        /// A plain auto-property that defaults to MinValue with Unspecified kind, without the Utc
        /// handling of the boutiqueTime members in the other models. Because it sits outside the
        /// contract, it is never serialized, so that default never reaches the JSON writer.
        /// </summary>
        [Description("精品设置时间")]
        public DateTime BOUTIQUE_TIME { get; set; }

        [Description("是否删除")]
        public int IS_DEL { get; set; }

        [Description("下载次数")]
        public int DOWNLOAD_NUMBER { get; set; }

        [Description("浏览次数")]
        public int BROWSE_NUMBER { get; set; }

        [Description("收藏次数")]
        public int COLLECTION_NUMBER { get; set; }
    }
}
