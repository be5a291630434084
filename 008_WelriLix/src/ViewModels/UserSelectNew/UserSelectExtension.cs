/*
 * Builds the node trees for the user selection view from organization data and groups. There are
 * three outputs: a full tree, a meeting tree that leaves out student users, and search results
 * grouped under organization, user and group roots. Organization trees are built breadth-first
 * from OrganizationDataProxy.Instance.OrganizationTree, while searches scan the flat
 * OrganizationDataProxy.NodeLst. Two depth-first walkers then flatten built trees or collect nodes
 * of chosen types. Most methods are lazy iterators, so nodes are built, and IsExpanded is set,
 * only when the caller enumerates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Extend;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.ViewModels.UserSelectNew
{
    public static partial class UserSelectExtension
    {
        public static IEnumerable<NodeItemBase> GetNodeTree()
        {
            // Organization roots are expanded, while group roots from GroupFactory are passed
            // through unchanged.
            foreach (var item in GetOrganTree(item => true))
            {
                item.IsExpanded = true;
                yield return item;
            }
            foreach (var item in GroupFactory.GetGroupNodeTreeItems())
            {
                yield return item;
            }
        }
        public static IEnumerable<NodeItemBase> GetNodeTree_Meeting()
        {
            foreach (var item in GetOrganTree(item => !item.CheckIsStudent()))
            {
                item.IsExpanded = true;
                yield return item;
            }
        }
        /// <summary>
        /// Roots are yielded as soon as they are built, but children are attached only by the queue
        /// loop after the last root has been yielded, so enumerate fully before reading any node's
        /// children.
        /// </summary>
        public static IEnumerable<NodeItemBase> GetOrganTree(Func<PropertyNodeItem, bool> predicate)
        {
            var treeItems = OrganizationDataProxy.Instance.OrganizationTree;
            var queueNodes = new Queue<KeyValuePair<PropertyNodeItem, NodeItemBase>>();

            foreach (var item in treeItems)
            {
                // A node rejected by the predicate is never enqueued, so its whole subtree is
                // dropped with it.
                if (!predicate(item)) continue;
                var nodeItem = item.CreateNodeItem();
                queueNodes.Enqueue(new KeyValuePair<PropertyNodeItem, NodeItemBase>(item, nodeItem));
                yield return nodeItem;
            }

            while (queueNodes.Count > 0)
            {
                var queueItem = queueNodes.Dequeue();
                // Each queue entry pairs the source node with its built view node, so each child
                // is attached to the right parent, level by level.
                foreach (var item in queueItem.Key.Children)
                {
                    if (!predicate(item)) continue;
                    var childNodeItem = item.CreateNodeItem();
                    queueItem.Value.AddChild(childNodeItem);

                    queueNodes.Enqueue(new KeyValuePair<PropertyNodeItem, NodeItemBase>(item, childNodeItem));
                }
            }
        }
        public static bool CheckIsStudent(this PropertyNodeItem item)
        {
            // Only user nodes can count as students, so organization nodes always pass the meeting
            // filter.
            if (!item.isUserNode) return false;
            return item.User.UserType.GetIsStudent();
        }
        public static NodeItemBase CreateGroupRootNodeItem(this GroupNodeType nodeType)
        {
            return new NodeItem_GroupRoot(nodeType.GetRootName());
        }
        public static NodeItemBase CreateSearchGroupRootNodeItem(this GroupNodeType nodeType)
        {
            return new NodeItem_GroupRoot(nodeType.GetSearchName());
        }
        public static NodeItemBase CreateGroupNodeItemWithoutUser(this GroupInfoModelBase groupModel)
        {
            return new NodeItem_Group(groupModel);
        }
        public static NodeItemBase CreateGroupNodeItem(this GroupInfoModelBase groupModel)
        {
            var groupNodeItem = new NodeItem_Group(groupModel);
            var nodeLst = OrganizationDataProxy.NodeLst;
            var users = new List<PropertyNodeItem>();
            foreach (var member in groupModel.Members)
            {
                // Each member's user number is looked up in NodeLst by a linear search, and
                // members with no matching id are skipped.
                var user = nodeLst.FirstOrDefault(m => m.id == member.GetUserNo());
                if (user != null)
                {
                    users.Add(user);
                }
            }
            // Members are ordered by PropertyNodeItem's own comparison, not by their order in the
            // group.
            users.Sort();
            foreach (var user in users)
            {
                groupNodeItem.AddChild(user.CreateNodeItem());
            }
            return groupNodeItem;
        }
        public static string GetRootName(this GroupNodeType nodeType)
        {
            // If the enum value has no NodeItemAttribute, the name is an empty string.
            return nodeType.GetAttribute<NodeItemAttribute>()?.RootName ?? string.Empty;
        }
        public static string GetSearchName(this GroupNodeType nodeType)
        {
            return nodeType.GetAttribute<NodeItemAttribute>()?.SearchName ?? string.Empty;
        }
        /// <summary>
        /// Results come in a fixed order: the matching organizations root, then the matching users
        /// root, then the group search results. Every yielded root is expanded.
        /// </summary>
        public static IEnumerable<NodeItemBase> GetSearchNodeTree(string searchText)
        {
            foreach (var item in GetSearchOrganNodeTree(searchText))
            {
                item.IsExpanded = true;
                yield return item;
            }
            foreach (var item in GetSearchUserNodeTree(searchText))
            {
                item.IsExpanded = true;
                yield return item;
            }
            foreach (var item in GroupFactory.GetGroupNodeTreeItems(searchText))
            {
                item.IsExpanded = true;
                yield return item;
            }
        }
        private static IEnumerable<NodeItemBase> GetSearchOrganNodeTree(string searchText)
        {
            var nodeLst = OrganizationDataProxy.NodeLst;
            // Matching is a case-insensitive substring test on nodeName, so "sal" finds "Sales".
            var searchTextLower = searchText.ToLower();
            var findItems = new List<PropertyNodeItem>();
            foreach (var item in nodeLst)
            {
                if (item.isUserNode) continue;
                if (item.nodeName.ToLower().Contains(searchTextLower))
                {
                    findItems.Add(item);
                }
            }
            // No root is produced when nothing matches. Matching organizations are placed flat
            // under one root, whatever their depth in the hierarchy.
            if (!findItems.Any()) yield break;
            var nodeItem = new NodeItem_OrganRoot();
            foreach (var item in findItems)
            {
                nodeItem.AddChild(item.CreateNodeItem());
            }
            yield return nodeItem;
        }
        private static IEnumerable<NodeItemBase> GetSearchUserNodeTree(string searchText)
        {
            // ToList runs the search now, so emptiness can be checked before the user root is
            // created.
            var items = SearchUserNodeTreeWithoutRoot(searchText).ToList();
            if (!items.Any()) yield break;
            var nodeItem = new NodeItem_UserRoot();
            foreach (var item in items)
            {
                nodeItem.AddChild(item);
            }
            yield return nodeItem;
        }
        public static IEnumerable<NodeItemBase> SearchUserNodeTreeWithoutRoot(string searchText)
        {
            var nodeLst = OrganizationDataProxy.NodeLst;
            var searchTextLower = searchText.ToLower();
            var findItems = new List<PropertyNodeItem>();
            foreach (var item in nodeLst)
            {
                if (!item.isUserNode) continue;
                // A user matches if any DisplayNamePinYin entry contains the lowercased text.
                // Those entries are not lowercased here.
                if (item.DisplayNamePinYin.Exists(m => m.Contains(searchTextLower)))
                {
                    findItems.Add(item);
                }
            }
            findItems.Sort();
            var ids = new List<string>();
            foreach (var item in findItems)
            {
                // A user reached under several organizations shares one GetId and is yielded once,
                // at its first position in sorted order.
                if (ids.Contains(item.GetId())) continue;
                ids.Add(item.GetId());
                yield return item.CreateNodeItem();
            }
            ids.Clear();
        }
        /// <summary>
        /// Walks the tree depth-first in pre-order and yields nodes whose ItemType is in
        /// userNodeTypes, without descending into them. A non-matching node with no children is
        /// looked up by id in nodeItems, and that copy's children are used instead. For example, an
        /// empty department node whose counterpart in nodeItems holds two users yields those two
        /// users.
        /// </summary>
        public static IEnumerable<NodeItemBase> GetChildNodeItems(this NodeItemBase item, IList<NodeItemType> userNodeTypes, IEnumerable<NodeItemBase> nodeItems)
        {
            var stack = new Stack<NodeItemBase>();
            stack.Push(item);
            while (stack.Any())
            {
                var treeItem = stack.Pop();
                if (userNodeTypes.Contains(treeItem.ItemType))
                {
                    yield return treeItem;
                }
                else
                {
                    var childrenItems = treeItem.GetChildren();
                    if (!childrenItems.Any())
                    {
                        treeItem = nodeItems.FirstOrDefault(m => m.GetId() == treeItem.GetId());
                        if (treeItem != null) childrenItems = treeItem.GetChildren();
                    }
                    // Children are pushed in reverse so that they pop, and are yielded, in their
                    // original order.
                    foreach (var children in childrenItems.Reverse())
                    {
                        stack.Push(children);
                    }
                }
            }
        }
        /// <summary>
        /// Flattens every root and all of its descendants in pre-order, keeping sibling order
        /// through the same reverse-push technique.
        /// </summary>
        public static IEnumerable<NodeItemBase> GetNodeList(this IEnumerable<NodeItemBase> nodeRootItems)
        {
            var stack = new Stack<NodeItemBase>();
            foreach (var item in nodeRootItems.Reverse())
            {
                stack.Push(item);
            }
            while (stack.Any())
            {
                var item = stack.Pop();
                yield return item;
                foreach (var children in item.GetChildren().Reverse())
                {
                    stack.Push(children);
                }
            }
        }
    }
}
