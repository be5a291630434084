/*
 * Walks a TreeNodeInfo tree lazily, depth-first in pre-order: each node comes before its
 * descendants, and children follow list order. GetAllNodes yields the node itself and then hands
 * off to GetChildNodes, which recurses. A null node or a null Children list yields nothing.
 */
using System.Collections.Generic;
using ExamQueCollect.Model.Common;

namespace ExamQueCollect.Extension.Extensions
{
    public static class TreeNodeInfoExtension
    {
        /// <summary>
        /// 得到子节点，不包括自己
        /// </summary>
        /// <param name="info"></param>
        /// <returns></returns>
        public static IEnumerable<TreeNodeInfo> GetChildNodes(this TreeNodeInfo info)
        {
            if (info != null && info.Children != null)
            {
                foreach (var node in info.Children)
                {
                    yield return node;
                    // Each level adds a nested iterator, so every item passes up through one
                    // iterator per level of depth.
                    foreach (var treeNodeInfo in node.GetChildNodes())
                    {
                        yield return treeNodeInfo;
                    }
                }
            }
        }

        public static IEnumerable<TreeNodeInfo> GetAllNodes(this TreeNodeInfo info)
        {
            if (info != null)
            {
                yield return info;

                foreach (var treeNodeInfo in info.GetChildNodes())
                {
                    yield return treeNodeInfo;
                }
            }
        }
    }
}
