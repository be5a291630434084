using System.Collections;
using System.Collections.Generic;
using ExamQueCollect.Model.Common;

namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// 上传试题参数
    /// </summary>
    public class QuestionUploadParam
    {
        /// <summary>
        /// 试题集合
        /// </summary>
        public IEnumerable<QuestionInfo> QuestionInfos { get; set; }
    }
}
