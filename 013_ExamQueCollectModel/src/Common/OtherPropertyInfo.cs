/*
 * Pairs six question text properties with one bool flag each. The class holds data only, so
 * applying a value only when its flag is set is left to the code that reads it. The six property
 * names match columns of QuestionInfo.
 */
namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 试题其他属性；IsChange*标记批量设置时哪些属性要改
    /// </summary>
    public class OtherPropertyInfo
    {
        /// <summary>
        /// 关键字
        /// </summary>
        public string Keyword { get; set; }
        /// <summary>
        /// Like every IsChange flag here, this defaults to false, so a new instance marks nothing
        /// for change even when Keyword holds text.
        /// </summary>
        public bool IsChangeKeyword { get; set; }
        /// <summary>
        /// 知识点
        /// </summary>
        public string KnowledgePoint { get; set; }
        public bool IsChangeKnowledgePoint { get; set; }
        /// <summary>
        /// 适用地区
        /// </summary>
        public string SuitableArea { get; set; }
        public bool IsChangeSuitableArea { get; set; }
        /// <summary>
        /// 适用课程
        /// </summary>
        public string SuitableCourse { get; set; }
        public bool IsChangeSuitableCourse { get; set; }
        /// <summary>
        /// 适用学历层次
        /// </summary>
        public string SuitableEducation { get; set; }
        public bool IsChangeSuitableEducation { get; set; }
        /// <summary>
        /// 适用学校类型
        /// </summary>
        public string SuitableSchoolType { get; set; }
        public bool IsChangeSuitableSchoolType { get; set; }
    }
}
