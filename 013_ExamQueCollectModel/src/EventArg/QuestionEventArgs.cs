using System;
using ExamQueCollect.Model.Common;

namespace ExamQueCollect.Model.EventArg
{
    /// <summary>
    /// 题目参数
    /// </summary>
    public class QuestionEventArgs : System.EventArgs
    {
        /// <summary>
        /// 题目信息
        /// </summary>
        public QuestionInfo QuestionInfo { get; set; }
        /// <summary>
        /// 是否为最后一题
        /// </summary>
        public bool IsLast { get; set; }
    }
}
