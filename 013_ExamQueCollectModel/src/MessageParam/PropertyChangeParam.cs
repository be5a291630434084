using System.Collections.Generic;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// 属性值改变参数
    /// </summary>
    public class PropertyChangeParam
    {
        /// <summary>
        /// 其他属性
        /// </summary>
        public OtherPropertyInfo OtherPropertyInfo { get; set; }
        /// <summary>
        /// 是否单个选中
        /// </summary>
        public bool IsSelectSingle { get; set; }
        /// <summary>
        /// 难易程度
        /// </summary>
        public DifficultyLevel DifficultyLevel { get; set; }
        /// <summary>
        /// 题目Id
        /// </summary>
        public IEnumerable<string> QuestionIds { get; set; }
        /// <summary>
        /// 视图类型
        /// </summary>
        public ViewControlType ViewType { get; set; }
    }
}
