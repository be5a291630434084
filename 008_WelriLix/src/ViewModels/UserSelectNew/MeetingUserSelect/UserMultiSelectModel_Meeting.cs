/*
 * Backs the meeting attendee multi-select picker, where User and Student nodes can be picked and a
 * select-all mode shows the whole user tree. Select-all clears the displayed tree and loads the
 * full tree on a background task, then fills TreeNodeItems and _treeNodeCache through
 * SyncContextSend. While select-all is on, search walks _treeNodeCache depth-first and groups
 * matching Student and AdminClass nodes under new root nodes. Selected values are the selected
 * items' targets cast to PropertyNodeItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriLix.Common;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.Meeting.MeetingUser;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.ViewModels.UserSelectNew.MeetingUserSelect
{
    public class UserMultiSelectModel_Meeting : UserMultiSelectModel
    {
        /// <summary>
        /// Caches the full tree across select-all calls, and it is fetched again only while it is
        /// null or empty.
        /// </summary>
        private IList<NodeItemBase> _allTree;
        protected override IList<NodeItemType> ValidType
        {
            get
            {
                return new List<NodeItemType>() {
                    NodeItemType.User,
                    NodeItemType.Student,
                };
            }
        }
        protected override void Initialize()
        {
            base.Initialize();
            CanSelectAllUser = true;
        }

        protected override void SelectAllUser()
        {
            // The tree is cleared before the background load, so the list stays empty while the
            // loading indicator shows.
            TreeNodeItems.Clear();
            _treeNodeCache.Clear();
            IsSelectAllUser = true;
            IsShowLoading = true;
            LoadingText = "加载中...";
            _treeNodeList = null;
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var allList = GetAllUserTree();
                    // The items are added through SyncContextSend rather than on the worker
                    // thread.
                    SyncContextSend(() =>
                    {
                        foreach (var a in allList)
                        {
                            TreeNodeItems.Add(a);
                            _treeNodeCache.Add(a);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // The tree stays empty; a later select-all fetches it again.
                    LogHelper.WriteLog("加载人员树失败", ex);
                }
                finally
                {
                    // This runs in finally, so the indicator is hidden even when the fetch throws.
                    IsShowLoading = false;
                }
            });
        }

        private IList<NodeItem.NodeItemBase> GetAllUserTree()
        {
            // An empty result is not kept, so the next select-all tries the fetch again.
            if ( _allTree is null || !_allTree.Any())
            {
                _allTree = MeetingUserExtensions.GetAllUserTree().ToList();
            }
            return _allTree;
        }

        public override IEnumerable<PropertyNodeItem> GetSelectValues()
        {
            // The as cast yields null for any target that is not a PropertyNodeItem.
            return GetSelectItems().Select(item => item.GetTarget() as PropertyNodeItem);
        }

        protected override IEnumerable<NodeItemBase> GetSearchItems(string searchText)
        {
            if(IsSelectAllUser)
            {
                return GetAllSearchUserItems(_treeNodeCache, searchText);
            }
            return base.GetSearchItems(searchText);
        }
        private IEnumerable<NodeItemBase> GetAllSearchUserItems(IEnumerable<NodeItemBase> nodeList, string searchText)
        {
            // The results are lazy, so Any and the later foreach each walk the whole tree again.
            var userItems = GetSearchUserItems(nodeList, searchText);
            if (userItems.Any())
            {
                var rootNode = new NodeItem_UserRoot() { IsExpanded = true };
                // The root is yielded before its children are added, so a caller that reads its
                // children before moving on finds it empty.
                yield return rootNode;
                foreach (var item in userItems)
                {
                    rootNode.AddChild(item);
                }
            }
            var adminClassItems = GetSearchAdminClassItems(nodeList, searchText);
            if (adminClassItems.Any())
            {
                var rootNode = new NodeItem_AdminClassRoot() { IsExpanded = true };
                yield return rootNode;
                foreach (var item in adminClassItems)
                {
                    // Each admin class is rebuilt from its id and name only, while matching
                    // students are attached as the original nodes.
                    var newItem = new NodeItem_AdminClass(item.GetId(), item.Name);
                    rootNode.AddChild(newItem);
                }
            }
        }
        private IEnumerable<NodeItem.NodeItemBase> GetSearchAdminClassItems(IEnumerable<NodeItemBase> items, string searchText)
        {
            foreach(var item in GetAllItems(items, NodeItemType.AdminClass))
            {
                // Contains is case-sensitive and ordinal, and a null searchText throws.
                if (item.Name.Contains(searchText))
                    yield return item;
            }
        }
        private IEnumerable<NodeItem.NodeItemBase> GetSearchUserItems(IEnumerable<NodeItemBase> items, string searchText)
        {
            // Only Student nodes are matched here, not User nodes.
            foreach (var item in GetAllItems(items, NodeItemType.Student))
            {
                if (item.Name.Contains(searchText))
                    yield return item;
            }
        }
        /// <summary>
        /// This is an iterative preorder walk that yields every node of validType without
        /// descending into it.
        /// </summary>
        private IEnumerable<NodeItem.NodeItemBase> GetAllItems(IEnumerable<NodeItemBase> nodeList,NodeItemType validType)
        {
            var stack1 = new Stack<NodeItemBase>();
            // Pushing in reverse makes the first list item pop first: for [A, B], B is pushed,
            // then A, and A is visited first.
            foreach (var item in nodeList.Reverse())
            {
                stack1.Push(item);
            }
            while (stack1.Any())
            {
                var item = stack1.Pop();

                if (item.ItemType == validType)
                    yield return item;
                else
                {
                    foreach (var child in item.GetChildren().Reverse())
                    {
                        stack1.Push(child);
                    }
                }
            }
        }
    }
}
