using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Model.EventArg
{
    /// <summary>
    /// 题目状态参数
    /// </summary>
    public class QuestionStatusEventArgs : System.EventArgs
    {
        /// <summary>
        /// 题目信息
        /// </summary>
        public QuestionInfo QuestionInfo { get; set; }
        /// <summary>
        /// 试题Id
        /// </summary>
        public string QuestionId { get; set; }
        /// <summary>
        /// 上传状态
        /// </summary>
        public QuestionUploadStatus QuestionStatus { get; set; }
    }
}
