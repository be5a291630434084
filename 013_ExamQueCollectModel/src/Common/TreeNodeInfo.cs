using System.Collections.Generic;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 数据源树节点（专业、课程、章节）
    /// </summary>
    public class TreeNodeInfo
    {
        /// <summary>
        /// 节点类型
        /// </summary>
        public NodeItemType NodeItemType { get; set; }
        /// <summary>
        /// 专业、课程或章节的id
        /// </summary>
        public string NodeItemTypeId { get; set; }
        /// <summary>
        /// 名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 父节点，根节点为null
        /// </summary>
        public TreeNodeInfo Parent { get; set; }
        /// <summary>
        /// 子节点
        /// </summary>
        public IEnumerable<TreeNodeInfo> Children { get; set; }
    }
}
