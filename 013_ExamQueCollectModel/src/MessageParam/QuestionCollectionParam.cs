using System.Collections.Generic;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// 试题收藏参数
    /// </summary>
    public class QuestionCollectParam
    {
        /// <summary>
        /// 集合
        /// </summary>
        public IEnumerable<QuestionCollectItemParam> Items { get; set; }
        /// <summary>
        /// 试题类型
        /// </summary>
        public QuestionType QuestionType { get; set; }
    }

    /// <summary>
    /// 试题收藏行参数
    /// </summary>
    public class QuestionCollectItemParam
    {
        /// <summary>
        /// 试题Id
        /// </summary>
        public string QuestionId { get; set; }
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { get; set; }
    }
}
