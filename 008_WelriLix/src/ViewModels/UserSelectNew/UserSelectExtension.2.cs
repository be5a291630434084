/*
 * Builds the selectable node trees shown by the user pickers and opens those pickers as modal
 * dialogs. The full tree copies OrganizationDataProxy.Instance.OrganizationTree breadth-first into
 * NodeItemBase objects, using a caller-supplied filter, and then adds group nodes from
 * GroupFactory. Search trees are built from the flat OrganizationDataProxy.NodeLst instead, with
 * matching organizations, users and groups placed under separate roots. GetNodeList and
 * GetChildNodeItems walk finished trees depth-first in display order. The SelectUser(s) methods
 * bind a model to a view, show it, and read the confirm flag and the selection from the model once
 * the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.ViewModels.UserSelectNew.MeetingUserSelect;
using WelriLix.ViewModels.UserSelectNew.NodeItem;
using WelriLix.Views;
using WelriLix.Views.UserSelectNew;
using WelriLix.Common.Extend;
using WelriLix.proxys;
using WelriLix.proxys.vos;

namespace WelriLix.ViewModels.UserSelectNew
{
    /// <summary>
    /// 简写新方法
    /// </summary>
	public static class UserSelectExtension
	{

		/// <summary>
		/// 获取节点树
		/// </summary>
		/// <returns></returns>
		public static IEnumerable<NodeItemBase> GetNodeTree()
		{
			// The always-true predicate keeps every organization and user node, unlike the meeting
			// variant.
			foreach (var organItem in GetOrganTree(item => { return true; }))
			{
				organItem.IsExpanded = true;
				yield return organItem;
			}
			// Group nodes follow only after every organization root has been enumerated, so they
			// always appear last.
			foreach (var item in GroupFactory.GetGroupNodeTreeItems())
			{
				yield return item;
			}
		}

		/// <summary>
		/// 获取节点树（创建会议专用，过滤学生）
		/// </summary>
		/// <returns></returns>
		public static IEnumerable<NodeItemBase> GetNodeTree_Meeting()
		{
			// Student user nodes are rejected; because the filter runs before a node is queued,
			// nothing below a rejected node is visited either.
			foreach (var organItem in GetOrganTree(item => { return !item.CheckIsStudent(); }))
			{
				organItem.IsExpanded = true;
				yield return organItem;
			}
		}

		/// <summary>
		/// 组织结构树，基于条件过滤
		/// </summary>
		/// <returns></returns>
		public static IEnumerable<NodeItemBase> GetOrganTree(Func<PropertyNodeItem, bool> predicate)
		{
            var organNodeRoot = OrganizationDataProxy.Instance.OrganizationTree;
            #region 普通遍历差层次

            // Each pair links a source node to its new mirror, so children found later are
            // attached to the right parent.
            Queue<KeyValuePair<PropertyNodeItem, NodeItemBase>> queue = new Queue<KeyValuePair<PropertyNodeItem, NodeItemBase>>();

			foreach (var item in organNodeRoot)
			{
				if (!predicate(item))
				{
					continue;
				}
				var newItem = item.CreateNodeItem();
				queue.Enqueue(new KeyValuePair<PropertyNodeItem, NodeItemBase>(item, newItem));
                // Roots are yielded before their children are attached; the loop below runs only
                // if the caller keeps enumerating past the last root, so stopping early leaves
                // roots without children.
                yield return newItem;//先把最高级层次返回
            }

			// Every child that passes the predicate is mirrored, attached and queued, so the whole
			// depth is copied level by level.
			while (queue.Count > 0)
			{
				var item = queue.Dequeue();

				foreach (var child in item.Key.Children)
				{
					if (!predicate(child))
					{
						continue;
					}
					var childNewItem = child.CreateNodeItem();
					item.Value.AddChild(childNewItem);
					queue.Enqueue(new KeyValuePair<PropertyNodeItem, NodeItemBase>(child, childNewItem));
				}
			}
			#endregion
        }

		/// <summary>
		/// 检查是否是学生
		/// </summary>
		/// <returns></returns>
		public static bool CheckIsStudent(this PropertyNodeItem item)
		{
			// Organization nodes are never students, so the meeting filter always keeps them.
			if (!item.isUserNode)
			{
				return false;
			}
			return item.User.UserType.GetIsStudent();
		}



		#region 创建具体节点

		/// <summary>
		/// 创建群组树根节点
		/// </summary>
		/// <param name="nodeType"></param>
		/// <returns></returns>
		public static NodeItemBase CreateGroupRootNodeItem(this GroupNodeType nodeType)
		{
			return new NodeItem_GroupRoot(nodeType.GetRootName());
		}

		/// <summary>
		/// 创建群组树根节点
		/// </summary>
		/// <param name="nodeType"></param>
		/// <returns></returns>
		public static NodeItemBase CreateSearchGroupRootNodeItem(this GroupNodeType nodeType)
		{
			return new NodeItem_GroupRoot(nodeType.GetSearchName());
		}


		/// <summary>
		/// 群组不附带人员
		/// </summary>
		/// <param name="groupModel"></param>
		/// <returns></returns>
		public static NodeItemBase CreateGroupNodeItemWithoutUser(this GroupInfoModelBase groupModel)
		{
			return new NodeItem_Group(groupModel);
		}

		/// <summary>
		/// 创建群组节点
		/// </summary>
		/// <param name="groupModel"></param>
		/// <returns></returns>
		public static NodeItemBase CreateGroupNodeItem(this GroupInfoModelBase groupModel)
		{
			var item = new NodeItem_Group(groupModel);
            var node = OrganizationDataProxy.NodeLst;
            List<PropertyNodeItem> vS = new List<PropertyNodeItem>();
            //按照群成员添加人员节点
            foreach (var member in groupModel.Members)
			{
                // Each member is matched by id against NodeLst through GroupFactory.GetUserNo,
                // with a linear search per member.
                var pni =  node.FirstOrDefault(m => m.id == GroupFactory.GetUserNo(member));
                // A member with no matching node is skipped, so the group simply shows fewer
                // children.
                if (pni!=null)//群在删除时，没有及时更新成员信息
                {
                    vS.Add(pni);
                }
			}
            // Children follow PropertyNodeItem's default ordering, not the order of Members.
            vS.Sort();
            foreach (var vs in vS)
            {
                item.AddChild(vs.CreateNodeItem());
            }
			return item;
		}

		public static string GetRootName(this GroupNodeType nodeType)
		{
			// An enum value without NodeItemAttribute gives an empty name rather than null.
			return nodeType.GetAttribute<NodeItemAttribute>()?.RootName ?? string.Empty;
		}

		public static string GetSearchName(this GroupNodeType nodeType)
		{
			return nodeType.GetAttribute<NodeItemAttribute>()?.SearchName ?? string.Empty;
		}

		#endregion

		/// <summary>
		/// 获取搜索节点树
		/// </summary>
		/// <returns></returns>
		public static IEnumerable<NodeItemBase> GetSearchNodeTree(string searchText)
		{
			// Results come in a fixed order of organizations, then users, then groups, and each of
			// the first two helpers contributes at most one root.
			foreach (var organItem in GetSearchOrganNodeTree(searchText))
			{
				organItem.IsExpanded = true;
				yield return organItem;
			}

			foreach (var userItem in GetSearchUserNodeTree(searchText))
			{
				userItem.IsExpanded = true;
				yield return userItem;
			}

			foreach (var item in GroupFactory.GetGroupNodeTreeItems(searchText))
			{
				item.IsExpanded = true;
				yield return item;
			}
		}

		/// <summary>
		/// 搜索组织结构树
		/// </summary>
		/// <param name="searchText"></param>
		/// <returns></returns>
		private static IEnumerable<NodeItemBase> GetSearchOrganNodeTree(string searchText)
		{

			var organNodeList = OrganizationDataProxy.NodeLst;
			// Both sides are lowered, so the match ignores case: a node named "Sales" matches the
			// search "sal".
			var text = searchText.ToLower();

			//找到所有匹配组织
			var treeItems = new List<PropertyNodeItem>();
			foreach (var treeItem in organNodeList)
			{
				if (treeItem.isUserNode)
				{
					continue;
				}
				if (!treeItem.nodeName.ToLower().Contains(text))
				{
					continue;
				}
				treeItems.Add(treeItem);
			}

			// With no matches nothing is yielded, so no empty organization root appears.
			if (!treeItems.Any())
			{
				yield break;
			}

			var nodeTree = new NodeItem_OrganRoot();
			//平铺匹配的组织
			foreach (var item in treeItems)
			{
				// Matched organizations are placed side by side under one root, even when one of
				// them sits inside another in the real tree.
				nodeTree.AddChild(item.CreateNodeItem());
			}

			yield return nodeTree;
		}

		/// <summary>
		/// 搜索用户节点树
		/// </summary>
		/// <param name="searchText"></param>
		/// <returns></returns>
		private static IEnumerable<NodeItemBase> GetSearchUserNodeTree(string searchText)
		{
			// The search is materialized once, so the emptiness check and the loop do not run it
			// twice.
			var nodes = SearchUserNodeTreeWithoutRoot(searchText).ToList();
			if (!nodes.Any())
			{
				yield break;
			}
			var result = new NodeItem_UserRoot();
			foreach (var item in nodes)
			{
				result.AddChild(item);
			}
			yield return result;
		}

		/// <summary>
		/// 搜索用户节点树（无根节点）
		/// </summary>
		/// <returns></returns>
		public static IEnumerable<NodeItemBase> SearchUserNodeTreeWithoutRoot(string searchText)
		{
			var organNodeList = OrganizationDataProxy.NodeLst;
			var text = searchText.ToLower();

			List<PropertyNodeItem> treeItems = new List<PropertyNodeItem>();
			foreach (var treeItem in organNodeList.Where(item => item.isUserNode))
			{
                // A user matches when any entry of DisplayNamePinYin contains the lowered search
                // text.
                if (treeItem.DisplayNamePinYin.Any(m => m.Contains(text)))
				{
					treeItems.Add(treeItem);
				}
			}
			treeItems.Sort();

			// A user whose GetId value repeats in the sorted list is yielded once, at its first
			// position.
			List<string> ids = new List<string>();
			foreach (var item in treeItems)
			{
				if (ids.Contains(item.GetId()))
				{
					continue;
				}
				ids.Add(item.GetId());
				yield return item.CreateNodeItem();
			}
			// This runs only when the caller enumerates to the end.
			ids.Clear();

		}


		#region 生成树队列列表

		/// <summary>
		/// 获取树节点
		/// </summary>
		/// <param name="item">当前节点</param>
		/// <param name="userNodeTypes">此类型的节点树终止</param>
		/// <param name="nodeItems">目标列表</param>
		/// <returns></returns>
		public static IEnumerable<NodeItemBase> GetChildNodeItems(this NodeItemBase item, IList<NodeItemType> userNodeTypes, IEnumerable<NodeItemBase> nodeItems)
		{
			//深度优先算法
			var childrenQueue = new Stack<NodeItemBase>();
			// The start node is tested too, so a start node of a listed type is returned on its
			// own.
			childrenQueue.Push(item);
			while (childrenQueue.Any())
			{
				var treeItem = childrenQueue.Pop();
				if (userNodeTypes.Contains(treeItem.ItemType))
				{
					//用户节点完结了
					yield return treeItem;
					continue;
				}
				var treeItemChildren = treeItem.GetChildren();
				// A node with no children of its own is looked up by id in nodeItems, and that
				// node's children are used instead; if no match is found, the node contributes
				// nothing.
				if (!treeItemChildren.Any())
				{
					treeItem = nodeItems.FirstOrDefault(m => m.GetId() == treeItem.GetId());
					if (treeItem != null)
					{
						treeItemChildren = treeItem.GetChildren();
					}
				}
				// Children are pushed in reverse so the first child is popped first: for A, B, C
				// the pushes are C, B, A and A comes out next.
				foreach (var subItem in treeItemChildren.Reverse())
				{
					childrenQueue.Push(subItem);
				}

			}
		}

        /// <summary>
        /// 获取节点树队列
        /// </summary>
        /// <param name="nodeRootItems"></param>
        /// <returns></returns>
        public static IEnumerable<NodeItemBase> GetNodeList(this IEnumerable<NodeItemBase> nodeRootItems)
		{
			//深度优先算法
			var queue = new Stack<NodeItemBase>();
			// Roots are pushed in reverse for the same reason, keeping the first root first.
			foreach (var item in nodeRootItems.Reverse())
			{
				queue.Push(item);
			}

			while (queue.Any())
			{
				var item = queue.Pop();
				// Each node is yielded before its children, giving a pre-order list of every node,
				// not only the leaves.
				yield return item;
				var childrenQueue = queue;
				foreach (var subItem in item.GetChildren().Reverse())
				{
					childrenQueue.Push(subItem);
				}
			}
		}

		#endregion

		#region 人员选择控件弹出方式

		/// <summary>
		/// 选择人员，创建会议专用
		/// </summary>
		/// <param name="users">初始化选择人员</param>
		/// <returns></returns>
		public static KeyValuePair<bool, IEnumerable<PropertyNodeItem>> SelectUsers_Meeting(IEnumerable<PropertyNodeItem> users)
		{
			// Init seeds the meeting-specific model with the users who are already selected.
			var model = new UserMultiSelectModel_Meeting();
			model.Init(users);
			return SelectUsers(model);
		}

		/// <summary>
		/// 选择人员
		/// </summary>
		/// <param name="users">初始化选择人员</param>
		/// <returns></returns>
		public static KeyValuePair<bool, IEnumerable<PropertyNodeItem>> SelectUsers(IEnumerable<PropertyNodeItem> users)
		{
			var model = new UserMultiSelectModel();
			model.Init(users);
			return SelectUsers(model);
		}

		/// <summary>
		/// 选择人员
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public static KeyValuePair<bool, IEnumerable<PropertyNodeItem>> SelectUsers(UserMultiSelectModel model)
		{
			// The model is read only after ShowDialogOnOwner returns.
			var multiSelectWindow = new MultiUserSelectView { DataContext = model };
			multiSelectWindow.ShowDialogOnOwner();
			if (!model.GetIsConfirm())
			{
				// On cancel the value is null, so callers must check Key before using Value.
				return new KeyValuePair<bool, IEnumerable<PropertyNodeItem>>(false, null);
			}

			return new KeyValuePair<bool, IEnumerable<PropertyNodeItem>>(true, model.GetSelectValues());
		}


		/// <summary>
		/// 选择人员
		/// </summary>
		/// <returns></returns>
		public static KeyValuePair<bool, PropertyNodeItem> SelectUser_Meeting()
		{
			// Uses the same plain UserSelectModel as SelectUser, with no meeting-specific model.
			return SelectUser();
		}

		/// <summary>
		/// 选择人员
		/// </summary>
		/// <returns></returns>
		public static KeyValuePair<bool, PropertyNodeItem> SelectUser()
		{
			var model = new UserSelectModel();
			return SelectUser(model);
		}

		/// <summary>
		/// 选择人员
		/// </summary>
		/// <param name="model"></param>
		/// <returns></returns>
		public static KeyValuePair<bool, PropertyNodeItem> SelectUser(UserSelectModel model)
		{
			var userSelectWindow = new UserSelectView { DataContext = model };
			userSelectWindow.ShowDialogOnOwner();
			// Without confirmation no selection is read from the model.
			if (!model.GetIsConfirm())
			{
				return new KeyValuePair<bool, PropertyNodeItem>(false, null);
			}

			return new KeyValuePair<bool, PropertyNodeItem>(true, model.GetSelectValue());

		}

		#endregion
	}
}
