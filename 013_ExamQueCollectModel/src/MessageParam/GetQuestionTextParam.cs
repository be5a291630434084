namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// TextInputId names the input that should receive Message, and QuestionId says which question
    /// the text belongs to.
    /// </summary>
    public class GetQuestionTextParam
    {
        /// <summary>
        /// 接收输入框
        /// </summary>
        public string TextInputId { get; set; }
        /// <summary>
        /// 消息值
        /// </summary>
        public string Message { get; set; }
        /// <summary>
        /// 试题Id
        /// </summary>
        public string QuestionId { get; set; }
    }
}
