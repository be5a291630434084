/*
 * Converts TreeNodeInfo chapter trees into TreeNodeInfoModel trees and walks them to flatten,
 * count, expand and display paths. CreateTreeNodeModel builds the model tree top-down and links
 * each model to its parent, so parent walks such as GetChatperShowStr can reach the root. Question
 * counts come from GetQuestionCount, which matches a question to a node by both item type and type
 * id. The recursive counters sum these per node, and UpdateQuestionCount also stores the result on
 * every node it visits.
 */
namespace ExamQueCollect.ViewModel.Common
{
    using ExamQueCollect.Model.Common;
    using ExamQueCollect.Model.Enum;
    using ExamQueCollect.ViewModel.CommonModels;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public static class TreeNodeHelper
    {
        public static ObservableCollection<TreeNodeInfoModel> CreateTreeNodeModel(IEnumerable<TreeNodeInfo> treeNodeInfos, TreeNodeInfoModel parent = null)
        {
            // Only an IList is walked; null, or any sequence that is not an IList, gives an empty
            // collection with no children.
            var list = treeNodeInfos as IList<TreeNodeInfo> ?? new List<TreeNodeInfo>();
            var treeNodeItems = new ObservableCollection<TreeNodeInfoModel>();
            TreeNodeInfoModel item;
            foreach (var nodeInfo in list)
            {
                item = CreateNodeItem(nodeInfo);
                // Parent is set before the recursive call, so the children built below can already
                // walk up through it.
                item.Parent = parent;
                treeNodeItems.Add(item);
                item.Children = CreateTreeNodeModel(nodeInfo.Children, item);
            }
            return treeNodeItems;
        }

        private static TreeNodeInfoModel CreateNodeItem(TreeNodeInfo nodeInfo)
        {
            TreeNodeInfoModel item = new TreeNodeInfoModel(nodeInfo);
            return item;
        }

        public static IEnumerable<TreeNodeInfoModel> GetTreeNodeList(IEnumerable<TreeNodeInfoModel> treeNodeItems)
        {
            if (treeNodeItems == null)
            {
                yield break;
            }
            // Depth-first pre-order, with each node yielded before its descendants and each level
            // snapshotted with ToList first. For example, A with children B and C, where B has
            // child D, gives A, B, D, C.
            foreach (var node in treeNodeItems.ToList())
            {
                yield return node;
                foreach (var child in TreeNodeHelper.GetTreeNodeList(node.Children).ToList())
                {
                    yield return child;
                }
            }
        }

        /// <summary>
        /// Every descendant's QuestionCount is refreshed whatever isSearchChild is; the flag only
        /// decides whether child totals are added into this node. For example, a node with 2
        /// matching questions and one child with 3 stores 5 here and 3 on the child when true, and
        /// 2 and 3 when false.
        /// </summary>
        public static int UpdateQuestionCount(this TreeNodeInfoModel item, bool isSearchChild, IEnumerable<QuestionInfo> questionInfos)
        {
            int count = GetQuestionCount(item.TreeNodeInfo, questionInfos);
            if (item.Children != null)
            {
                int childCount;
                foreach (var childNode in item.Children)
                {
                    childCount = childNode.UpdateQuestionCount(isSearchChild, questionInfos);
                    if (isSearchChild)
                    {
                        count += childCount;
                    }
                }
            }
            item.QuestionCount = count;
            return count;
        }

        /// <summary>
        /// Gives the same sum as UpdateQuestionCount with isSearchChild true, but writes nothing to
        /// the models.
        /// </summary>
        public static int GetTotalQuestionCount(this TreeNodeInfoModel item, IEnumerable<QuestionInfo> questionInfos)
        {
            int count = item.TreeNodeInfo.GetQuestionCount(questionInfos);
            if (item.Children != null)
            {
                foreach (var childNode in item.Children)
                {
                    count += childNode.GetTotalQuestionCount(questionInfos);
                }
            }
            return count;
        }

        public static int GetQuestionCount(this TreeNodeInfo nodeInfo, IEnumerable<QuestionInfo> questionInfos)
        {
            if (nodeInfo == null)
            {
                return 0;
            }
            if (questionInfos == null)
            {
                return 0;
            }
            // A question counts only when both ItemType and ItemTypeId equal the node's, so
            // questions in descendant nodes are not counted here.
            return questionInfos.Count(question => question.ItemType == nodeInfo.NodeItemType && question.ItemTypeId == nodeInfo.NodeItemTypeId);
        }

        public static void ExpandAll(this TreeNodeInfoModel item, bool isExpand)
        {
            item.IsExpanded = isExpand;
            if (item.Children != null)
            {
                foreach (var child in item.Children)
                {
                    ExpandAll(child, isExpand);
                }
            }
        }


        /// <summary>
        /// [章节:大于的符号拼接树形名称]
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string GetChatperShowStr(this TreeNodeInfoModel item)
        {
            // Walks the Parent links to the root and then reverses, so names read root first. For
            // example, root "Ch1" with child "S2" gives "章节:Ch1>S2", and a null item gives just
            // the prefix.
            List<string> namelist = new List<string>();
            if (item != null)
            {
                while (true)
                {
                    namelist.Add(item.Name);
                    if (item.Parent == null)
                        break;
                    item = item.Parent;
                }
                namelist.Reverse();
            }
            return string.Format("章节:{0}", string.Join(">", namelist));
        }

        /// <summary>
        /// [树形名称]
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string GetChatperShowStr(this TreeNodeInfo item)
        {
            // Same walk over TreeNodeInfo.Parent but without the prefix; a null item gives an
            // empty string.
            List<string> namelist = new List<string>();
            if (item != null)
            {
                while (true)
                {
                    namelist.Add(item.Name);
                    if (item.Parent == null)
                        break;
                    item = item.Parent;
                }
                namelist.Reverse();
            }
            return string.Format("{0}", string.Join(">", namelist));
        }

        public static bool IsContainNode(this TreeNodeInfo nodeInfo, NodeItemType itemType, string itemTypeId, bool isSearchChild)
        {
            if (nodeInfo == null)
            {
                return false;
            }
            if (nodeInfo.NodeItemType == itemType && nodeInfo.NodeItemTypeId == itemTypeId)
            {
                return true;
            }
            if (isSearchChild)
            {
                // Null Children counts as no children. Any stops at the first match, so the lazy
                // Select visits subtrees only until one contains the node.
                return (nodeInfo.Children ?? new List<TreeNodeInfo>()).Select(childNode => IsContainNode(childNode, itemType, itemTypeId, isSearchChild)).Any(isTrue => isTrue);
            }
            return false;
        }
    }
}
