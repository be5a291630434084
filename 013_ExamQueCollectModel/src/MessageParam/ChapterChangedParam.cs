using System.Collections.Generic;
using System.Linq;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// 章节改变参数
    /// </summary>
    public class ChapterChangedParam
    {
        /// <summary>
        /// 试题Id集合
        /// </summary>
        public IEnumerable<string> QuestionIds { get; set; }

        /// <summary>
        /// Only the first id is returned. First() throws when QuestionIds is empty and fails when
        /// it is null, so set at least one id before reading this.
        /// </summary>
        public string QuestionId { get { return QuestionIds.First(); } }
        /// <summary>
        /// 章节信息
        /// </summary>
        public TreeNodeInfo TreeNodeInfo { get; set; }
        /// <summary>
        /// 试题数量
        /// </summary>
        public int QuestionCount { get; set; }
        /// <summary>
        /// 是否批量操作
        /// </summary>
        public bool IsBatch { get; set; }
        /// <summary>
        /// 视图类型
        /// </summary>
        public ViewControlType ViewType { get; set; }
    }
}
