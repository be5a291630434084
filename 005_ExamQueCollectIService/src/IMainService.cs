/*
 * Declares a single-method contract that returns the question card's questions as a QuestionInfo
 * sequence.
 */
using System.Collections.Generic;
using ExamQueCollect.Model.Common;

namespace ExamQueCollect.IService
{
    public interface IMainService
    {
        /// <summary>
        /// 获取题卡试题集合
        /// </summary>
        IEnumerable<QuestionInfo> GetQuestionInfos();
    }
}
