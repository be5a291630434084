/*
 * Keeps the blocking settings for users, groups and discussion groups as three pairs of bound
 * lists, one unblocked and one blocked. Load splits organization user nodes and stored group and
 * discussion records between each pair, using the blocked lists held on AppInitProxy.Instance. The
 * Add and Delete methods move chosen items across a pair. Save writes each blocked list back as
 * ids and clears cached messages for those ids. Load adds without clearing, so each call after the
 * first adds every item again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.proxys.vos;

namespace WelriLix.mvc.ViewModel
{
    /// <summary>
    /// 屏蔽设置
    /// </summary>
    class ShieldSetViewModel : ViewModelBase
    {
        /// <summary>
        /// 用户列表
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PropertyNodeItem> _userItems;

        /// <summary>
        /// The setter raises no change notification, and the methods below work on the backing
        /// field, so they act on whichever collection was last assigned.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PropertyNodeItem> UserItems
        {
            get { return _userItems; }
            set
            {
                _userItems = value;
            }
        }

        /// <summary>
        /// 屏蔽的用户列表
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<PropertyNodeItem> _userShieldItems;

        public System.Collections.ObjectModel.ObservableCollection<PropertyNodeItem> UserShieldItems
        {
            get { return _userShieldItems; }
            set
            {
                _userShieldItems = value;
            }
        }

        /// <summary>
        /// 群列表
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<GroupListInfo> _groupItems;

        public System.Collections.ObjectModel.ObservableCollection<GroupListInfo> GroupItems
        {
            get { return _groupItems; }
            set
            {
                _groupItems = value;
            }
        }

        /// <summary>
        /// 屏蔽的群列表
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<GroupListInfo> _groupShieldItems;

        public System.Collections.ObjectModel.ObservableCollection<GroupListInfo> GroupShieldItems
        {
            get { return _groupShieldItems; }
            set
            {
                _groupShieldItems = value;
            }
        }

        /// <summary>
        /// 讨论组列表
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<GroupListInfo> _discussItems;

        public System.Collections.ObjectModel.ObservableCollection<GroupListInfo> DiscussItems
        {
            get { return _discussItems; }
            set
            {
                _discussItems = value;
            }
        }

        /// <summary>
        /// 屏蔽的讨论组列表
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<GroupListInfo> _discussShieldItems;

        public System.Collections.ObjectModel.ObservableCollection<GroupListInfo> DiscussShieldItems
        {
            get { return _discussShieldItems; }
            set
            {
                _discussShieldItems = value;
            }
        }

        public ICommand SaveCommand { get; set; }

        /// <summary>
        /// All six collections start empty so Load and the move methods can add to them without
        /// null checks.
        /// </summary>
        public ShieldSetViewModel()
        {
            _userItems = new System.Collections.ObjectModel.ObservableCollection<PropertyNodeItem>();
            _userShieldItems = new System.Collections.ObjectModel.ObservableCollection<PropertyNodeItem>();
            _groupItems = new System.Collections.ObjectModel.ObservableCollection<GroupListInfo>();
            _groupShieldItems = new System.Collections.ObjectModel.ObservableCollection<GroupListInfo>();
            _discussItems = new System.Collections.ObjectModel.ObservableCollection<GroupListInfo>();
            _discussShieldItems = new System.Collections.ObjectModel.ObservableCollection<GroupListInfo>();
        }

        /// <summary>
        /// 加载用户、群、组数据
        /// </summary>
        public void Load()
        {
            LoadUser();
            LoadGroup();
            LoadDiscuss();
        }

        /// <summary>
        /// 用户
        /// </summary>
        private void LoadUser()
        {
            var shieldUsers = AppInitProxy.Instance.ShieldUsers;
            // Nodes are walked in nodeName order, so both user lists come out sorted. Non-user
            // nodes are skipped, and a user node goes to the blocked list when its id is in
            // ShieldUsers. Example: user B (id 2, blocked), user A (id 1) and a non-user node C
            // give UserItems [A] and UserShieldItems [B].
            foreach (var node in OrganizationDataProxy.NodeLst.OrderBy(it => it.nodeName))
            {
                if (node.isUserNode)
                {
                    if (shieldUsers.Contains(node.id))
                    {
                        _userShieldItems.Add(node);
                    }
                    else
                    {
                        _userItems.Add(node);
                    }
                }
            }
        }

        /// <summary>
        /// 群
        /// </summary>
        private void LoadGroup()
        {
            var shieldGroup = AppInitProxy.Instance.ShieldGroup;
            // A null result leaves both group lists empty.
            var list = GroupProxy.GetAllGroupInfoFrmDb(GroupDbType.Group);
            if (list != null)
            {
                foreach (var item in list)
                {
                    // Records with RemoveTag set land in neither list, and SaveGroup rebuilds the
                    // stored list only from GroupShieldItems, so a stored entry that matched one
                    // of them is not written back on the next save.
                    if (item.RemoveTag)
                    {
                        continue;
                    }

                    // Blocked membership is tested against GroupName here.
                    if (shieldGroup.Contains(item.GroupName))
                    {
                        _groupShieldItems.Add(item);
                    }
                    else
                    {
                        _groupItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 讨论组
        /// </summary>
        private void LoadDiscuss()
        {
            var shieldDiscuss = AppInitProxy.Instance.ShieldDiscuss;
            // Same split as LoadGroup for discussion records: a null list adds nothing, removed
            // records are skipped, and names found in ShieldDiscuss go to the blocked list.
            var list = GroupProxy.GetAllGroupInfoFrmDb(GroupDbType.Discuss);
            if (list != null)
            {
                foreach (var item in list)
                {
                    if (item.RemoveTag)
                    {
                        continue;
                    }

                    if (shieldDiscuss.Contains(item.GroupName))
                    {
                        _discussShieldItems.Add(item);
                    }
                    else
                    {
                        _discussItems.Add(item);
                    }
                }
            }
        }

        /// <summary>
        /// 添加屏蔽用户
        /// </summary>
        /// <param name="addUsers"></param>
        public void UserAdd(IEnumerable<object> addUsers)
        {
            // Each item should be a PropertyNodeItem from UserItems. It is added to the blocked
            // list even when Remove finds nothing, so passing an already blocked node lists it
            // twice. The argument must be a separate sequence, such as a copy of the selection,
            // because enumerating UserItems or UserShieldItems while this loop changes them throws
            // InvalidOperationException.
            foreach (var item in addUsers)
            {
                var node = item as PropertyNodeItem;
                _userItems.Remove(node);
                _userShieldItems.Add(node);
            }
        }

        /// <summary>
        /// 移交取消屏蔽用户的
        /// </summary>
        /// <param name="deleteUsers"></param>
        public void UserDelete(IEnumerable<object> deleteUsers)
        {
            // Mirror of UserAdd with the lists swapped; the same rules on item type, duplicates
            // and a separate input sequence apply.
            foreach (var item in deleteUsers)
            {
                var node = item as PropertyNodeItem;
                _userShieldItems.Remove(node);
                _userItems.Add(node);
            }
        }

        /// <summary>
        /// 添加群
        /// </summary>
        /// <param name="addGroups"></param>
        public void GroupAdd(IEnumerable<object> addGroups)
        {
            // Moves group records from GroupItems to GroupShieldItems under the same rules as
            // UserAdd.
            foreach (var item in addGroups)
            {
                var node = item as GroupListInfo;
                _groupItems.Remove(node);
                _groupShieldItems.Add(node);
            }
        }

        /// <summary>
        /// 移交取消屏蔽的群
        /// </summary>
        /// <param name="deleteGroups"></param>
        public void GroupDelete(IEnumerable<object> deleteGroups)
        {
            foreach (var item in deleteGroups)
            {
                var node = item as GroupListInfo;
                _groupShieldItems.Remove(node);
                _groupItems.Add(node);
            }
        }

        /// <summary>
        /// 添加讨论组
        /// </summary>
        /// <param name="addDiscusss"></param>
        public void DiscussAdd(IEnumerable<object> addDiscusss)
        {
            // Same move for discussion records; DiscussDelete below reverses it.
            foreach (var item in addDiscusss)
            {
                var node = item as GroupListInfo;
                _discussItems.Remove(node);
                _discussShieldItems.Add(node);
            }
        }

        /// <summary>
        /// 移交取消屏蔽的讨论组
        /// </summary>
        /// <param name="deleteDiscusss"></param>
        public void DiscussDelete(IEnumerable<object> deleteDiscusss)
        {
            foreach (var item in deleteDiscusss)
            {
                var node = item as GroupListInfo;
                _discussShieldItems.Remove(node);
                _discussItems.Add(node);
            }
        }

        /// <summary>
        /// 保存
        /// </summary>
        public void Save()
        {
            // Each step overwrites one stored list on AppInitProxy and then clears cached
            // messages; if one throws, the lists after it keep their old values.
            SaveUser();
            SaveGroup();
            SaveDiscuss();
        }

        /// <summary>
        /// 保存用户
        /// </summary>
        private void SaveUser()
        {
            // The stored list is replaced wholesale by the ids now in the blocked list, so an
            // empty UserShieldItems stores an empty array. Example: blocked nodes with ids 2 and 5
            // store [2, 5], and then the cached messages of 2 and 5 are cleared.
            var users = _userShieldItems.Select(item => item.id).ToArray();
            AppInitProxy.Instance.ShieldUsers = users;

            //清空缓存
            foreach (var user in users)
            {
                // Cached messages are cleared only for ids blocked now; ids just unblocked keep
                // theirs.
                MessageCatcheProxy.Instance.ClearMessage(user);
            }
        }

        /// <summary>
        /// 保存群
        /// </summary>
        private void SaveGroup()
        {
            // Group ids, not names, are written here, and cached messages are then cleared for
            // each of them.
            var groups = _groupShieldItems.Select(item => item.id).ToArray();
            AppInitProxy.Instance.ShieldGroup = groups;

            //清空缓存
            foreach (var user in groups)
            {
                MessageCatcheProxy.Instance.ClearMessage(user);
            }
        }

        /// <summary>
        /// 保存讨论组
        /// </summary>
        private void SaveDiscuss()
        {
            // Discussion ids are stored and their cached messages cleared the same way.
            var discusss = _discussShieldItems.Select(item => item.id).ToArray();
            AppInitProxy.Instance.ShieldDiscuss = discusss;

            //清空缓存
            foreach (var user in discusss)
            {
                MessageCatcheProxy.Instance.ClearMessage(user);
            }
        }

    }
}
