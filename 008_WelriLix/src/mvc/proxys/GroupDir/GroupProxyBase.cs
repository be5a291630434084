/*
 * Keeps an observable list of group models for one kind of group and hands it to the UI.
 * Subclasses supply the model type, the icon URI and the keys that identify the kind. This base
 * class adds, updates, removes and finds models by GroupName, and mirrors those changes into
 * GroupContext. Most reads walk a ToList snapshot, so the list can change while they run. The same
 * list feeds the user-select tree, both whole and filtered by search text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Receive;
using WelriLix.DataAccess.Db;
using WelriLix.facd;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mediators;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Enum;
using WelriLix.ViewModels.UserSelectNew;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.mvc.proxys.GroupDir
{
    public abstract class GroupProxyBase
    {
        public abstract MainSearchType MainSearchType { get; }

        public abstract string OpenWindowKey { get; }
        public abstract GroupNodeType GroupNodeType { get; }
        protected abstract GroupInfoModelBase CreateModel();

        protected ObservableCollection<GroupInfoModelBase> _groupList =
            new ObservableCollection<GroupInfoModelBase>();


        public ObservableCollection<GroupInfoModelBase> GetGroupItems()
        {
            return _groupList;
        }

        public IEnumerable<GroupInfoModelBase> GetGroups()
        {

            // Because this is an iterator, the ToList copy is taken when enumeration starts, and
            // later adds or removes on _groupList do not break the loop.
            foreach (var item in _groupList.ToList())
                yield return item;
        }
        public abstract string GroupType { get; }
        /// <summary>
        /// 是否为更多群扩展的委托
        /// </summary>
        public bool IsDefaultGrupProxy { get; set; }
        public void UpdateUserStauts(State state)
        {

            foreach (var m in _groupList.ToList())
                m.UpdateUserStatus(state);
        }

        public virtual void Sort()
        {
            DispatcherHelper.BeginInvoke(() => _groupList.Sort());
        }

        /// <summary>
        /// Returns true as soon as a model is found. The list removal goes through
        /// DispatcherHelper.BeginInvoke and the GroupContext removal runs on a new task, so neither
        /// may have finished on return.
        /// </summary>
        public bool RemoveGroupModel(string groupName)
        {
            var model = GetGroupModel(groupName);
            if (model == null)
                return false;
            DispatcherHelper.BeginInvoke(() => _groupList.Remove(model));
            System.Threading.Tasks.Task.Factory.StartNew(() =>
                {
                    GroupContext.RemoveGroup(groupName);
                });
            return true;
        }


        public GroupInfoModelBase GetGroupModel(string groupName)
        {
            return _groupList.ToList().FirstOrDefault(m => m.GroupName == groupName);
        }

        public GroupInfoModelBase AddData(Group group, IEnumerable<Member> members)
        {
            var model = _groupList.ToList().FirstOrDefault(m => m.GroupName == group.GroupName);
            if (model == null)
            {
                model = GetGroupModel(group, members);
                // A new model is added through DispatcherHelper.Invoke rather than BeginInvoke. A
                // model with the same GroupName is updated in place instead, so a name appears
                // once per AddData.
                DispatcherHelper.Invoke(() => _groupList.Add(model));
            }
            else
            {
                model.UpdateModel(group, members);
            }

            return model;
        }

        public GroupInfoModelBase GetGroupModel(Group group, IEnumerable<Member> members)
        {
            // A null members becomes an empty list so InitModel always gets a sequence.
            if (members == null)
                members = new List<Member>();
            var model = CreateModel().InitModel(group, members);
            SetIcon(model);
            return model;
        }


        public GroupInfoModelBase GetGroupFromUsers(IEnumerable<string> userIds)
        {
            foreach (var m in _groupList.ToList())
            {
                // A model matches when the counts are equal and none of its ids is missing from
                // userIds. For userIds {a, b}, members a and b match, but a and c fail because
                // Except leaves c.
                if (m.Members.Count == userIds.Count() && !m.GetUserIds().Except(userIds).Any())
                    return m;
            }
            return null;
        }

        public virtual void UpdateGroup(Group group, IEnumerable<Member> members)
        {
            // If the name is unknown, nothing is sent and GroupContext is not written. Otherwise
            // the title update and messages go out before the roles are set, the list is sorted
            // and the group is stored.
            var model = GetGroupModel(group.GroupName);
            if (model == null)
                return;

            //从主面板更新对话窗口的标题
            model.UpdateModel(group);
            Messenger.Default.Send(group.GroupName, MessengerTokenEnum.RefTalkingLocalPanel);
            AppFacde.GetInstance().SendNotification("_subjectChanged", group.GroupName);
            model.SetGroupUserRole(members);
            Sort();
            GroupContext.InsertGroup(group);
        }

        private void SetIcon(GroupInfoModelBase model)
        {
            // The icon is built once, from the URI for the first model's name, and is reused for
            // every later model.
            var icon = _icon ?? (_icon = BitmapFrame.Create(new Uri(GetIconUriStr(model.GroupName))));
            model.SetIcon(icon);
        }

        protected BitmapFrame _icon;
        protected abstract string GetIconUriStr(string targetId);
        protected Icon _notifyIcon;
        public Icon GetNotifyIcon(string groupName)
        {
            // It is cached the same way: the first groupName passed decides the notify icon for
            // all later calls.
            return _notifyIcon ?? ( 
         _notifyIcon =ImageConvert.DependUrlToIcon(GetIconUriStr(groupName)));
        }


        public IEnumerable<NodeItemBase> GetNodeTreeItems()
        {
            // 创建讨论组根节点
            var groupRoot = UserSelectExtension.CreateGroupRootNodeItem(GroupNodeType);
            foreach (var group in GetGroups())
                groupRoot.AddChild(UserSelectExtension.CreateGroupNodeItem(group));
            yield return groupRoot;
        }

        public IEnumerable<NodeItemBase> GetSearchNodeTreeItems(string searchText)
        {
            var groups = new List<GroupInfoModelBase>();
            // Both the search text and the names are lowered, so "Dev" matches a NodeName of
            // "devTeam". Null, empty or whitespace text keeps every group.
            var keyWord = (searchText ?? string.Empty).ToLower();
            foreach (var group in GetGroups())
            {
                if (string.IsNullOrWhiteSpace(searchText) || group.NodeName.ToLower().Contains(keyWord))
                    groups.Add(group);
            }
            // When no group matches, no root node is yielded, rather than an empty root.
            if (!groups.Any())
                yield break;
            // 创建讨论组根节点
            var groupRoot = UserSelectExtension.CreateSearchGroupRootNodeItem(GroupNodeType);
            foreach (var group in groups)
                groupRoot.AddChild(UserSelectExtension.CreateGroupNodeItemWithoutUser(group));
            yield return groupRoot;

        }
    }
}
