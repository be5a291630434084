using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// 试题类型改变参数
    /// </summary>
    public class QuestionTypeChangedParam
    {
        /// <summary>
        /// 题目Id
        /// </summary>
        public string QuestionId { get; set; }
        /// <summary>
        /// 新题型
        /// </summary>
        public QuestionType QuestionType { get; set; }
    }
}
