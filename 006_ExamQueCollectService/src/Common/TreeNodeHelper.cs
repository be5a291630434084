/*
 * Builds trees of TreeNodeInfo from specialty, course and chapter data, and flattens such trees
 * back into one sequence. The public builders are lazy iterators, so each root and its whole
 * subtree are built only when that root is enumerated, and enumerating again builds new node
 * objects. The private overloads fill in Children and Parent one level at a time, and chapters
 * recurse into their own sub-chapters to any depth. Root nodes never get a Parent set.
 */
using System.Collections.Generic;
using System.Linq;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Extension.Extensions;

namespace ExamQueCollect.Service.Common
{
    internal class TreeNodeHelper
    {
        /// <summary>
        /// 创建课程树节点信息
        /// </summary>
        public static IEnumerable<TreeNodeInfo> CreateTreeNode(IEnumerable<SpecialtyInfo> specialtyInfos)
        {
            // Input that is null becomes an empty list,
            // so such input yields no nodes rather than throwing.
            var item
                = specialtyInfos ??
                  new List<SpecialtyInfo>();
            // Nothing is built until the caller enumerates, so this loop advances one specialty
            // per MoveNext.
            foreach (var specialtyInfo in item)
            {
                var nodeInfo
                    = CreateNodeItem(specialtyInfo.SpecialtyId,
                        specialtyInfo.SpecialtyName, NodeItemType.Specialty);
                // The overload is picked by the static type of CourseInfos, so this fills in the
                // course level.
                CreateTreeNode(nodeInfo, specialtyInfo.CourseInfos);
                yield return nodeInfo;
            }
        }

        /// <summary>
        /// Courses with a null or empty chapter collection keep the empty Children list
        /// that CreateNodeItem assigns.
        /// </summary>
        private static void CreateTreeNode(TreeNodeInfo item, 
            IEnumerable<CourseInfo> courseInfos)
        {
            var list
                = courseInfos ??
                  new List<CourseInfo>();
            // An early return leaves the empty Children list from CreateNodeItem in place, so a
            // leaf never has null Children.
            if (!list.Any())
            {
                return;
            }
            var nodeInfos = new List<TreeNodeInfo>();
            foreach (var courseInfo in list)
            {
                var nodeInfo
                    = CreateNodeItem(courseInfo.CourseId,
                        courseInfo.CourseName, NodeItemType.Course);
                // Course nodes point back to their specialty node.
                nodeInfo.Parent = item;
                // This picks the chapter overload. For example, a course with one chapter that has
                // two sub-chapters ends with 1 child, and that child has 2 children.
                CreateTreeNode(nodeInfo, courseInfo.ChapterInfos);
                nodeInfos.Add(nodeInfo);
            }
            item.Children = nodeInfos;
        }

        private static void CreateTreeNode(TreeNodeInfo item,
            IEnumerable<ChapterInfo> chapterInfos)
        {
            var list
                = chapterInfos ??
                  new List<ChapterInfo>();
            if (!list.Any())
            {
                return;
            }
            var nodeInfos = new List<TreeNodeInfo>();
            foreach (var chapterInfo in list)
            {
                var nodeInfo
                    = CreateNodeItem(chapterInfo.Id,
                        chapterInfo.Name, NodeItemType.Chapter);
                nodeInfo.Parent = item;
                // Adding the node before or after the recursive call gives the same result,
                // because the list only stores the reference.
                nodeInfos.Add(nodeInfo);
                // The recursion depth equals how deeply the chapters are nested.
                CreateTreeNode(nodeInfo, chapterInfo.ChapterInfos);
            }
            item.Children = nodeInfos;
        }

        private static TreeNodeInfo CreateNodeItem(string id, string name, 
            NodeItemType itemType)
        {
            // Children always starts as a new empty list, never null.
            return new TreeNodeInfo
            {
                NodeItemTypeId = id,
                Name = name,
                NodeItemType = itemType,
                Children = new List<TreeNodeInfo>()
            };
        }

        /// <summary>
        /// 创建课程树形列表
        /// </summary>
        public static IEnumerable<TreeNodeInfo> CreateTreeNode(
            IEnumerable<CourseInfo> courseInfos)
        {
            // This works like the specialty builder but starts at courses, so course nodes are
            // roots and have no Parent.
            var item
                = courseInfos ??
                  new List<CourseInfo>();
            foreach (var courseInfo in item)
            {
                var nodeInfo
                    = CreateNodeItem(courseInfo.CourseId,
                        courseInfo.CourseName, NodeItemType.Course);
                CreateTreeNode(nodeInfo, courseInfo.ChapterInfos);
                yield return nodeInfo;
            }
        }

        /// <summary>
        /// 获取所有的课程树节点
        /// </summary>
        public static IEnumerable<TreeNodeInfo> GetTreeNodeList(
            IEnumerable<TreeNodeInfo> nodeInfos)
        {
            // Because this is an iterator, the null check runs on the first MoveNext and not at
            // the call.
            if (nodeInfos == null)
            {
                yield break;
            }
            foreach (var nodeInfo in nodeInfos)
            {
                // Each root's nodes come from the GetAllNodes extension, and the roots are yielded
                // in input order.
                foreach (var info in nodeInfo.GetAllNodes())
                {
                    yield return info;
                }
            }
        }
    }
}
