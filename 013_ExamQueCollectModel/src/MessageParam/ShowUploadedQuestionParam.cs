/*
 * Pairs a set of questions with an upload dialog result, which the constructor starts at Cancel.
 */
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using System.Collections.Generic;

namespace ExamQueCollect.Model.MessageParam
{
    public class ShowUploadedQuestionParam
    {
        /// <summary>
        /// Null until assigned.
        /// </summary>
        public IEnumerable<QuestionInfo> QuestionInfos { get; set; }
        public UploadDialogResult UploadDialogResult { get; set; }

        public ShowUploadedQuestionParam()
        {
            UploadDialogResult = UploadDialogResult.Cancel;
        }
    }
}
