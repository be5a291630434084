/*
 * Declares the add, remove and select callbacks of selection-tree nodes, plus the attribute that
 * gives each group type its tree root label and search-result label.
 */
using System;

namespace WelriLix.ViewModels.UserSelectNew.NodeItem
{
    /// <summary>
    /// 节点的添加、移除操作
    /// </summary>
    public interface INodeItemOperate
    {
        void AddItem(NodeItemBase item);

        void RemoveItem(NodeItemBase item);
    }

    /// <summary>
    /// 节点的选中操作
    /// </summary>
    public interface ISelectItemOperate
    {
        void SelectItem(NodeItemBase item);
    }

    /// <summary>
    /// 群节点类型在选择树中的根节点名和搜索结果名
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NodeItemAttribute : Attribute
    {
        public string RootName { get; set; }

        public string SearchName { get; set; }
    }
}
