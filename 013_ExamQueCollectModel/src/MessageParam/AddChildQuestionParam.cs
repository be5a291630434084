using ExamQueCollect.Model.Common;

namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// 添加子试题参数
    /// </summary>
    public class AddChildQuestionParam
    {
        /// <summary>
        /// 父试题Id
        /// </summary>
        public string ParentId { get; set; }
        /// <summary>
        /// 是否编辑
        /// </summary>
        public bool IsEdit { get; set; }
        /// <summary>
        /// 试题信息
        /// </summary>
        public QuestionInfo QuestionInfo { get; set; }
    }
}
