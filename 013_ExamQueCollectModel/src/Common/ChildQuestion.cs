/*
 * Maps the eight Question-table columns that a question shares with its sub-questions onto a
 * Dos.ORM Entity. Each setter reports the column's Field, with the old and new value, to the
 * Entity base before storing the backing field. GetFields and GetValues return parallel arrays,
 * and GetPrimaryKeyFields names Id as the key. The nested _ class declares a Field for every
 * column of the table, and the derived QuestionInfo reuses these same descriptors for its extra
 * properties.
 */
using System;
using Dos.ORM;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 试题表（Question）中原题和子题共有的字段；子题上传时只带这些字段。
    /// QuestionInfo adds the other columns; both map to the one Question table.
    /// </summary>
    [Serializable]
    [Table("Question")]
    public class ChildQuestion : Entity
    {
        #region Model
        /// <summary>
        /// GetValues reads these backing fields directly. Writing a field here skips the change
        /// report that the setters make.
        /// </summary>
        private string _Id;
        /// <summary>
        /// Enum-typed columns are kept as enum values, and GetValues passes the enum itself rather
        /// than its integer.
        /// </summary>
        private QuestionType _QuestionType;
        private string _Title;
        private AnswerState _AnswerState;
        private string _Answer;
        private string _Analysis;
        private int _OptionNumber;
        private int _Sequence;

        /// <summary>
        /// 主键
        /// </summary>
        public string Id
        {
            // Reporting before assigning gives the base the old value. Every setter below follows
            // the same pattern with its own _ Field.
            set { OnPropertyValueChange(_.Id, _Id, value); _Id = value; }
            get { return _Id; }
        }
        /// <summary>
        /// 题型
        /// </summary>
        public QuestionType QuestionType
        {
            set { OnPropertyValueChange(_.QuestionType, _QuestionType, value); _QuestionType = value; }
            get { return _QuestionType; }
        }
        /// <summary>
        /// 试题题目
        /// </summary>
        public string Title
        {
            set { OnPropertyValueChange(_.Title, _Title, value); _Title = value; }
            get { return _Title; }
        }
        /// <summary>
        /// 学生答案要求状态
        /// </summary>
        public AnswerState AnswerState
        {
            set { OnPropertyValueChange(_.AnswerState, _AnswerState, value); _AnswerState = value; }
            get { return _AnswerState; }
        }
        /// <summary>
        /// 试题答案
        /// </summary>
        public string Answer
        {
            set { OnPropertyValueChange(_.Answer, _Answer, value); _Answer = value; }
            get { return _Answer; }
        }
        /// <summary>
        /// 试题解析
        /// </summary>
        public string Analysis
        {
            set { OnPropertyValueChange(_.Analysis, _Analysis, value); _Analysis = value; }
            get { return _Analysis; }
        }
        /// <summary>
        /// 选项个数
        /// </summary>
        public int OptionNumber
        {
            // Because this is an int, an unset value reads as 0, not null.
            set { OnPropertyValueChange(_.OptionNumber, _OptionNumber, value); _OptionNumber = value; }
            get { return _OptionNumber; }
        }
        /// <summary>
        /// 子题序号
        /// </summary>
        public int Sequence
        {
            // Sequence belongs to the shared set, so a plain ChildQuestion still carries its
            // position among its siblings.
            set { OnPropertyValueChange(_.Sequence, _Sequence, value); _Sequence = value; }
            get { return _Sequence; }
        }
        #endregion Model

        #region Method
        /// <summary>
        /// 获取当前实体主键信息。
        /// </summary>
        public override Field[] GetPrimaryKeyFields()
        {
            // A single-column key. QuestionInfo inherits this method rather than overriding it.
            return new Field[] { _.Id };
        }

        /// <summary>
        /// 获取所有字段信息。Order matches GetValues position by position.
        /// </summary>
        public override Field[] GetFields()
        {
            // Eight entries in an order of their own rather than the table's. Only the one-to-one
            // match with GetValues matters; for example, index 6 is OptionNumber in both.
            return new Field[] {
                  _.Id
                , _.QuestionType
                , _.Title
                , _.AnswerState
                , _.Answer
                , _.Analysis
                , _.OptionNumber
                , _.Sequence
            };
        }

        /// <summary>
        /// 获取属性值。
        /// </summary>
        public override object[] GetValues()
        {
            // To add a column, add its value here and its Field in GetFields at the same index. A
            // value placed at a different index would be paired with the wrong column.
            return new object[] {
                  _Id
                , _QuestionType
                , _Title
                , _AnswerState
                , _Answer
                , _Analysis
                , _OptionNumber
                , _Sequence
            };
        }
        #endregion Method

        #region _Field
        /// <summary>
        /// 字段信息：Question表的全部列（属性名、表名、列名）
        /// </summary>
        public class _
        {
            /// <summary>
            /// All has no column name and stands for every column of the table.
            /// </summary>
            public readonly static Field All = new Field("*", "Question");
            public readonly static Field Id = new Field("Id", "Question", "Id");
            /// <summary>
            /// ChildQuestion's own properties use only Id, QuestionType, Title, AnswerState,
            /// Answer, Analysis, OptionNumber and Sequence. The other Fields serve QuestionInfo,
            /// which reaches this nested class through inheritance.
            /// </summary>
            public readonly static Field ItemType = new Field("ItemType", "Question", "ItemType");
            public readonly static Field ItemTypeId = new Field("ItemTypeId", "Question", "ItemTypeId");
            public readonly static Field QuestionType = new Field("QuestionType", "Question", "QuestionType");
            public readonly static Field Title = new Field("Title", "Question", "Title");
            public readonly static Field DifficultyLevel = new Field("DifficultyLevel", "Question", "DifficultyLevel");
            public readonly static Field OptionNumber = new Field("OptionNumber", "Question", "OptionNumber");
            public readonly static Field Answer = new Field("Answer", "Question", "Answer");
            public readonly static Field Analysis = new Field("Analysis", "Question", "Analysis");
            public readonly static Field Keyword = new Field("Keyword", "Question", "Keyword");
            public readonly static Field SuitableCourse = new Field("SuitableCourse", "Question", "SuitableCourse");
            public readonly static Field SuitableEducation = new Field("SuitableEducation", "Question", "SuitableEducation");
            public readonly static Field SuitableArea = new Field("SuitableArea", "Question", "SuitableArea");
            public readonly static Field KnowledgePoint = new Field("KnowledgePoint", "Question", "KnowledgePoint");
            public readonly static Field Contributor = new Field("Contributor", "Question", "Contributor");
            public readonly static Field ContributorUnit = new Field("ContributorUnit", "Question", "ContributorUnit");
            public readonly static Field SuitableSchoolType = new Field("SuitableSchoolType", "Question", "SuitableSchoolType");
            public readonly static Field Year = new Field("Year", "Question", "Year");
            public readonly static Field CreateTime = new Field("CreateTime", "Question", "CreateTime");
            public readonly static Field SourceType = new Field("SourceType", "Question", "SourceType");
            public readonly static Field AnswerState = new Field("AnswerState", "Question", "AnswerState");
            public readonly static Field ChildType = new Field("ChildType", "Question", "ChildType");
            public readonly static Field ParentId = new Field("ParentId", "Question", "ParentId");
            public readonly static Field Sequence = new Field("Sequence", "Question", "Sequence");
            public readonly static Field QuestionStatus = new Field("QuestionStatus", "Question", "QuestionStatus");
            public readonly static Field IsBatch = new Field("IsBatch", "Question", "IsBatch");
            public readonly static Field IsComplete = new Field("IsComplete", "Question", "IsComplete");
            public readonly static Field ExtentOne = new Field("ExtentOne", "Question", "ExtentOne");
            public readonly static Field ExtentTwo = new Field("ExtentTwo", "Question", "ExtentTwo");
            /// <summary>
            /// ExtentThree closes the list of 30 columns, which matches the 30 entries in
            /// QuestionInfo.GetFields.
            /// </summary>
            public readonly static Field ExtentThree = new Field("ExtentThree", "Question", "ExtentThree");
        }
        #endregion _Field
    }
}
