/*
 * Extends the eight shared question columns with 22 more, so one instance carries a full Question
 * row of 30 columns. It also has four collection properties that GetFields does not list. The
 * setters follow the base pattern, reporting each change through the inherited _ Fields before
 * storing. GetFields and GetValues are overridden to cover all 30 columns in table order, while
 * the primary key stays the inherited Id. Clone makes a copy for editing with new lists and
 * recursively cloned QuestionInfo children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dos.ORM;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.Upload;
using Newtonsoft.Json;

namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 试题表实体类：一道原题或子题的全部列，另带子题、附件和待上传文件。
    /// </summary>
    [Serializable]
    [Table("Question")]
    public class QuestionInfo : ChildQuestion
    {
        #region Model
        /// <summary>
        /// Backing fields exist here only for the 22 columns that ChildQuestion lacks. The
        /// inherited eight stay private to the base and are read through its properties.
        /// </summary>
        private NodeItemType _ItemType;
        private string _ItemTypeId;
        private DifficultyLevel _DifficultyLevel;
        private string _Keyword;
        private string _SuitableCourse;
        private string _SuitableEducation;
        private string _SuitableArea;
        private string _KnowledgePoint;
        private string _Contributor;
        private string _ContributorUnit;
        private string _SuitableSchoolType;
        private int _Year;
        private string _CreateTime;
        private SourceType _SourceType;
        private ChildType _ChildType;
        private string _ParentId;
        private QuestionUploadStatus _QuestionStatus;
        private bool _IsBatch;
        private bool _IsComplete;
        private string _ExtentOne;
        private string _ExtentTwo;
        private string _ExtentThree;

        /// <summary>
        /// 课程或者章节类型 0：课程 1：章节
        /// </summary>
        public NodeItemType ItemType
        {
            // _ resolves to the nested class inherited from ChildQuestion, so both classes use the
            // same Field objects.
            set { OnPropertyValueChange(_.ItemType, _ItemType, value); _ItemType = value; }
            get { return _ItemType; }
        }

        /// <summary>
        /// 课程或者章节id
        /// </summary>
        public string ItemTypeId
        {
            set { OnPropertyValueChange(_.ItemTypeId, _ItemTypeId, value); _ItemTypeId = value; }
            get { return _ItemTypeId; }
        }

        /// <summary>
        /// 试题难度 0：低 1：中 2：高
        /// </summary>
        public DifficultyLevel DifficultyLevel
        {
            set { OnPropertyValueChange(_.DifficultyLevel, _DifficultyLevel, value); _DifficultyLevel = value; }
            get { return _DifficultyLevel; }
        }

        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword
        {
            set { OnPropertyValueChange(_.Keyword, _Keyword, value); _Keyword = value; }
            get { return _Keyword; }
        }

        /// <summary>
        /// 适用课程
        /// </summary>
        public string SuitableCourse
        {
            set { OnPropertyValueChange(_.SuitableCourse, _SuitableCourse, value); _SuitableCourse = value; }
            get { return _SuitableCourse; }
        }

        /// <summary>
        /// 适用学历层次
        /// </summary>
        public string SuitableEducation
        {
            set { OnPropertyValueChange(_.SuitableEducation, _SuitableEducation, value); _SuitableEducation = value; }
            get { return _SuitableEducation; }
        }

        /// <summary>
        /// 适用地区
        /// </summary>
        public string SuitableArea
        {
            set { OnPropertyValueChange(_.SuitableArea, _SuitableArea, value); _SuitableArea = value; }
            get { return _SuitableArea; }
        }

        /// <summary>
        /// 知识点
        /// </summary>
        public string KnowledgePoint
        {
            set { OnPropertyValueChange(_.KnowledgePoint, _KnowledgePoint, value); _KnowledgePoint = value; }
            get { return _KnowledgePoint; }
        }

        /// <summary>
        /// 贡献者名字
        /// </summary>
        public string Contributor
        {
            set { OnPropertyValueChange(_.Contributor, _Contributor, value); _Contributor = value; }
            get { return _Contributor; }
        }

        /// <summary>
        /// 贡献者单位
        /// </summary>
        public string ContributorUnit
        {
            set { OnPropertyValueChange(_.ContributorUnit, _ContributorUnit, value); _ContributorUnit = value; }
            get { return _ContributorUnit; }
        }

        /// <summary>
        /// 适用学校类型
        /// </summary>
        public string SuitableSchoolType
        {
            set { OnPropertyValueChange(_.SuitableSchoolType, _SuitableSchoolType, value); _SuitableSchoolType = value; }
            get { return _SuitableSchoolType; }
        }

        /// <summary>
        /// 年份
        /// </summary>
        public int Year
        {
            // Defaults to 0 until it is set.
            set { OnPropertyValueChange(_.Year, _Year, value); _Year = value; }
            get { return _Year; }
        }

        /// <summary>
        /// 创建时间 格式：yyyy-MM-dd HH:mm:ss
        /// </summary>
        public string CreateTime
        {
            // Kept as a plain string; nothing here parses or checks the stated format.
            set { OnPropertyValueChange(_.CreateTime, _CreateTime, value); _CreateTime = value; }
            get { return _CreateTime; }
        }

        /// <summary>
        /// 来源 0:本地资源 1：云端
        /// </summary>
        public SourceType SourceType
        {
            set { OnPropertyValueChange(_.SourceType, _SourceType, value); _SourceType = value; }
            get { return _SourceType; }
        }

        /// <summary>
        /// 是否是子题 0：原题 1：子题
        /// </summary>
        public ChildType ChildType
        {
            set { OnPropertyValueChange(_.ChildType, _ChildType, value); _ChildType = value; }
            get { return _ChildType; }
        }

        /// <summary>
        /// 父题ID
        /// </summary>
        public string ParentId
        {
            // ParentId is only a string, and nothing here checks that it names an existing
            // question or agrees with ChildType.
            set { OnPropertyValueChange(_.ParentId, _ParentId, value); _ParentId = value; }
            get { return _ParentId; }
        }

        /// <summary>
        /// 上传状态
        /// </summary>
        public QuestionUploadStatus QuestionStatus
        {
            set { OnPropertyValueChange(_.QuestionStatus, _QuestionStatus, value); _QuestionStatus = value; }
            get { return _QuestionStatus; }
        }

        /// <summary>
        /// 是否批量
        /// </summary>
        public bool IsBatch
        {
            // IsBatch and IsComplete default to false until they are set.
            set { OnPropertyValueChange(_.IsBatch, _IsBatch, value); _IsBatch = value; }
            get { return _IsBatch; }
        }

        /// <summary>
        /// 是否已完成
        /// </summary>
        public bool IsComplete
        {
            set { OnPropertyValueChange(_.IsComplete, _IsComplete, value); _IsComplete = value; }
            get { return _IsComplete; }
        }

        /// <summary>
        /// 扩展字段1
        /// </summary>
        public string ExtentOne
        {
            set { OnPropertyValueChange(_.ExtentOne, _ExtentOne, value); _ExtentOne = value; }
            get { return _ExtentOne; }
        }

        /// <summary>
        /// 扩展字段2
        /// </summary>
        public string ExtentTwo
        {
            set { OnPropertyValueChange(_.ExtentTwo, _ExtentTwo, value); _ExtentTwo = value; }
            get { return _ExtentTwo; }
        }

        /// <summary>
        /// 扩展字段3
        /// </summary>
        public string ExtentThree
        {
            set { OnPropertyValueChange(_.ExtentThree, _ExtentThree, value); _ExtentThree = value; }
            get { return _ExtentThree; }
        }
        #endregion Model

        /// <summary>
        /// 子题（组合题），按Sequence排列
        /// </summary>
        public IEnumerable<ChildQuestion> ChildQuestionInfos { get; set; }

        /// <summary>
        /// 附件（Attach表）；只在本地使用，上传时由AttachIds代替
        /// </summary>
        [JsonIgnore]
        public IEnumerable<AttachInfo> AttachInfos { get; set; }

        /// <summary>
        /// 需要上传的图片和附件（UploadFile表）；只在本地使用
        /// </summary>
        [JsonIgnore]
        public IEnumerable<UploadFileInfo> UploadFileInfos { get; set; }

        /// <summary>
        /// 附件在服务器上的文件id
        /// </summary>
        public IEnumerable<string> AttachIds { get; set; }

        /// <summary>
        /// A copy whose lists and sub-questions are copies too, so changing the copy's text or
        /// lists leaves this question as it is; attachment and upload entries are shared.
        /// </summary>
        public QuestionInfo Clone()
        {
            // MemberwiseClone copies every field, including those of ChildQuestion and Entity, and
            // copies object fields by reference. Strings are immutable, so assigning new text on
            // the copy cannot change this question.
            var info = (QuestionInfo)MemberwiseClone();
            if (ChildQuestionInfos != null)
            {
                // Children that are QuestionInfo are cloned recursively. A plain ChildQuestion
                // goes into the new list as the same object, so changes to its fields show in both
                // questions. The result is a List in the original order.
                info.ChildQuestionInfos = ChildQuestionInfos
                    .Select(child => child is QuestionInfo ? ((QuestionInfo)child).Clone() : child)
                    .ToList();
            }
            // A null list stays null, because MemberwiseClone already copied the null. ToList
            // gives a new list that holds the same AttachInfo objects.
            if (AttachInfos != null)
            {
                info.AttachInfos = AttachInfos.ToList();
            }
            // UploadFileInfos gets the same treatment: a new list whose entries are shared.
            if (UploadFileInfos != null)
            {
                info.UploadFileInfos = UploadFileInfos.ToList();
            }
            // The id strings are immutable, so a new list is enough to separate the copy from this
            // question.
            if (AttachIds != null)
            {
                info.AttachIds = AttachIds.ToList();
            }
            return info;
        }

        #region Method
        /// <summary>
        /// 获取所有字段信息。Order matches GetValues position by position and the Question table.
        /// </summary>
        public override Field[] GetFields()
        {
            // Thirty entries in table order. Position i must be the column of GetValues()[i]; for
            // example, index 5 is DifficultyLevel in both.
            return new Field[] {
                  _.Id
                , _.ItemType
                , _.ItemTypeId
                , _.QuestionType
                , _.Title
                , _.DifficultyLevel
                , _.OptionNumber
                , _.Answer
                , _.Analysis
                , _.Keyword
                , _.SuitableCourse
                , _.SuitableEducation
                , _.SuitableArea
                , _.KnowledgePoint
                , _.Contributor
                , _.ContributorUnit
                , _.SuitableSchoolType
                , _.Year
                , _.CreateTime
                , _.SourceType
                , _.AnswerState
                , _.ChildType
                , _.ParentId
                , _.Sequence
                , _.QuestionStatus
                , _.IsBatch
                , _.IsComplete
                , _.ExtentOne
                , _.ExtentTwo
                , _.ExtentThree
            };
        }

        /// <summary>
        /// 获取属性值。
        /// </summary>
        public override object[] GetValues()
        {
            // Inherited columns such as Id and Title are read through their properties because
            // their backing fields are private to ChildQuestion, while the new columns read their
            // own fields. A column present in GetFields but missing here would shift every later
            // value onto the wrong column.
            return new object[] {
                  Id
                , _ItemType
                , _ItemTypeId
                , QuestionType
                , Title
                , _DifficultyLevel
                , OptionNumber
                , Answer
                , Analysis
                , _Keyword
                , _SuitableCourse
                , _SuitableEducation
                , _SuitableArea
                , _KnowledgePoint
                , _Contributor
                , _ContributorUnit
                , _SuitableSchoolType
                , _Year
                , _CreateTime
                , _SourceType
                , AnswerState
                , _ChildType
                , _ParentId
                , Sequence
                , _QuestionStatus
                , _IsBatch
                , _IsComplete
                , _ExtentOne
                , _ExtentTwo
                , _ExtentThree
            };
        }
        #endregion Method
    }
}
