/*
 * Base mediator for group and discussion-group chat windows. It keeps the members as GroupNodeVO
 * rows bound to the window's user list, plus a parallel list of user numbers used to reject
 * duplicates. InitGroupInfo builds both lists from GroupFactory's model, and notifications then
 * keep them current: status changes update one row and recount, member changes add, remove or
 * re-role one user or rebuild everything, and organisation updates drop users who are gone. The
 * search box filters the list's default view by pinyin, and row clicks select, open a one-to-one
 * chat or lazily build a context menu. Subclasses supply InitGroup, GetGroupHint,
 * RefreshGroupName, RefreshMemberHint, UpdateUserRole and menu items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.mediators;
using WelriLix.mvc.core;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Services;
using WelriLix.ViewModels.Live.Chat;
using WelriLix.ViewModels.Meeting;

namespace WelriLix.mvc.mediators
{
    /// <summary>
    /// 群讨论组 和 讨论组
    /// </summary>
    public class ChatMediatorGroupBase : ChatMediatorBase
    {
        /// <summary>
        /// 群和讨论组 成员
        /// </summary>
        private ObservableCollection<GroupNodeVO> _listUsers = new ObservableCollection<GroupNodeVO>();

        /// <summary>
        /// 群和讨论组 的成员
        /// </summary>
        protected List<string> _membersList = new List<string>();

        /// <summary>
        /// The window must implement IChatWindowGroupCommonElement; otherwise the as-cast in the
        /// constructor leaves this null and every later use of it throws.
        /// </summary>
        private IChatWindowGroupCommonElement chatGroupWindow;

        /// <summary>
        /// 群和讨论组 的基础信息
        /// </summary>
        protected GroupInfoModelBase _groupVo;

        public ChatMediatorGroupBase(string key, Window ui, string ID) : base(key, ui, ID)
        {
            // chatWindow comes from the base class, so it is already set when this constructor
            // body runs.
            chatGroupWindow = chatWindow as IChatWindowGroupCommonElement;
        }

        #region 消息处理

        public override List<string> LstNotification()
        {
            // Extends the base subscription list; each name added here has a matching case in
            // RefreshUI below.
            List<string> lst = base.LstNotification();
            lst.Add(NotificationName.UnKownUserStatusChange);
            lst.Add(NotificationName._userStatusChange);
            lst.Add(NotificationName.UserHeaderChanged);
            lst.Add(NotificationName._memberChanged);
            lst.Add(NotificationName._subjectChanged);
            lst.Add(NotificationName._groupChanged);
            lst.Add(NotificationName._orgDataUpdateOk);
            return lst;
        }

        public override void RefreshUI(WelriLix.core.INotification action)
        {
            // The base class handles its own notifications first; this switch only adds the
            // group-specific ones.
            base.RefreshUI(action);

            switch (action.GetNotificationType())
            {
                // Both notifications carry a State for one user; the node is updated first so the
                // count that follows includes it.
                case NotificationName.UnKownUserStatusChange:
                case NotificationName._userStatusChange:
                    UpdateUserStatus(action.GetBody() as State);
                    UpdateUserCount();
                    break;
                case NotificationName.UserHeaderChanged:
                    UserHeaderChange(action.GetBody().ToString());
                    break;
                case NotificationName._memberChanged:
                    var body = action.GetBody() as MemberChangedArgs;
                    // A change with no group name rebuilds this window's members whatever group it
                    // came from. A change for this group with a UserJid touches only that user
                    // (UserNo, Add, UserRole). A change for this group without a UserJid reloads
                    // the whole list.
                    if (body.GroupName == null)
                    {
                        InitGroupInfo();
                    }
                    else if (body.GroupName == _targetID)
                    {
                        if (body.UserJid != null)
                        {
                            RefreshMember(body.UserNo, body.Add, body.UserRole);
                        }
                        else
                        {
                            InitGroupInfo();
                        }
                    }
                    break;
                case NotificationName._subjectChanged:
                    // The body of a subject change is the id of the group that changed, so other
                    // groups' changes are ignored.
                    if (action.GetBody().ToString() == _targetID)
                    {
                        RefreshGroupName();
                    }
                    break;
                case NotificationName._groupChanged:
                    // Only a removal of this window's own group closes it; additions and other
                    // groups' changes fall through.
                    var groupbody = action.GetBody() as GroupChangedArgs;
                    if (groupbody != null)
                    {
                        if (!groupbody.IsAdd && groupbody.GroupName == _targetID)
                        {
                            // 自己退出群
                            CloseWindow();
                        }
                    }
                    break;
                case NotificationName._orgDataUpdateOk:
                    // Re-checks that the group still exists and prunes members the user proxy no
                    // longer knows.
                    UpdateInfo();
                    break;

            }
        }

        /// <summary>
        /// Hook for subclasses that show the group's name; it does nothing here.
        /// </summary>
        protected virtual void RefreshGroupName()
        {

        }
        #endregion

        public override void Dispose()
        {
            // Detaches the two handlers attached in InitUI and empties both member lists before
            // the base class disposes.
            chatGroupWindow.LvGroupUser.PreviewMouseLeftButtonDown -= LvGroupUserOnPreviewMouseLeftButtonDown;
            chatGroupWindow.SearchTextBox.SearchTextChanged -= SearchTextBoxOnSearchTextChanged;
            _membersList.Clear();
            _listUsers.Clear();
            base.Dispose();
        }

        #region 初始化

        /// <summary>
        /// 设置窗口组件
        /// </summary>
        protected override void InitUI()
        {
            // The base window setup runs before the group list, search box and meeting controls
            // are wired.
            base.InitUI();
            chatGroupWindow.LvGroupUser.PreviewMouseLeftButtonDown += LvGroupUserOnPreviewMouseLeftButtonDown;
            //查询绑定
            chatGroupWindow.SearchTextBox.SearchTextChanged += SearchTextBoxOnSearchTextChanged;
            //初使化会议
            var viewModel = new ChatWinMettingListViewModel(_targetID);
            // When the meeting list finishes adding, the message box scrolls to its end.
            viewModel.SetHasMettingComplatedAction = SetHasMettingComplatedAction;
            chatGroupWindow.MettingControl.DataContext = viewModel;
            chatGroupWindow.BtnCreateMetting.PreviewMouseLeftButtonDown += BtnCreateMettingMouseLeftButtonDown;
            chatGroupWindow.BtnCreatePrjTask.PreviewMouseLeftButtonDown += BtnCreatePrjTaskButtonDown;
        }

        /// <summary>
        /// 添加到操作结束
        /// </summary>
        private void SetHasMettingComplatedAction()
        {
            chatGroupWindow.ViewMessgeBox.ScrollToEnd();
        }

        /// <summary>
        /// 立项
        /// </summary>
        private void BtnCreatePrjTaskButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Takes ids from the underlying collection, not the filtered view, so rows hidden by a
            // search are still included, as is the current user.
            var nos = _listUsers.ToList().Select(m => m.userNode.id);
            ChatProcess2.OpenSMEsisProjectTask(_targetID, nos.ToList());
        }


        private void BtnCreateMettingMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Collects every row's id and removes the current user's number once (List.Remove
            // drops only the first match). Each remaining number is mapped through
            // UserProxy.GetThirdUserNo before the meeting is scheduled.
            var userNos = _listUsers.ToList().Select(m => m.userNode.id).ToList();
            userNos.Remove(UserProxy.Instance.CurrentUserNo);
            MeetingExtension.ScheduleMeeting(userNos.Select(UserProxy.GetThirdUserNo));
        }

        /// <summary>
        /// 群和讨论组成员过滤
        /// </summary>
        private void SearchTextBoxOnSearchTextChanged(object sender, RoutedEventArgs e)
        {
            var txt = chatGroupWindow.SearchTextBox.Text;
            // The filter is set on the default view of _listUsers, the same collection
            // InitGroupInfo binds as ItemsSource, so the list view shows only matching rows.
            var view = CollectionViewSource.GetDefaultView(_listUsers);
            if (string.IsNullOrEmpty(txt))
            {
                // Empty text removes the filter and shows every row again.
                view.Filter = null;
                return;
            }

            // The text is lowered once here and compared as-is in IsSearch, whose Contains is
            // ordinal and case-sensitive. For example, typing "ZS" searches for "zs".
            txt = txt.ToLower();
            view.Filter = o =>
            {
                var node = o as GroupNodeVO;
                if (node == null)
                {
                    return false;
                }

                return IsSearch(node, txt);
            };
        }

        private bool IsSearch(GroupNodeVO node, string text)
        {
            // A row matches when any string in its DisplayNamePinYin list contains the text as a
            // substring.
            return node.userNode.DisplayNamePinYin.Exists(m => m.Contains(text));
        }

        /// <summary>
        /// 注册模块
        /// </summary>
        protected override void RegistSubMediator()
        {
            // Members are loaded before the right-click menu handler is attached.
            base.RegistSubMediator();
            InitGroupInfo();
            InitContextMenu();
        }

        private void LvGroupUserOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left click on a row is routed to UserItemMouseClick, which selects the row or
            // opens a chat.
            UserItemMouseClick(e);
        }

        #endregion

        #region 更新用户状态
        /// <summary>
        /// 更新用户没有状态
        /// </summary>
        protected void UpdateUserStatus(State state)
        {
            if (_listUsers == null)
            {
                return;
            }
            // Searches a snapshot copy and updates only the first row whose id equals
            // state.UserNo. A user who is not a member is ignored.
            var temp = _listUsers.ToList();
            var changeUser = temp.FirstOrDefault(m => m.userNode.id == state.UserNo);
            if (changeUser == null)
            {
                return;
            }

            // Only the row's node is changed; the caller recounts online users afterwards.
            changeUser.userNode.IsPhone = state.IsPhone;
            changeUser.userNode.Status = state.UserState;
        }

        private void UpdateUserCount()
        {
            var temp = _listUsers.ToList();
            // Sums GetOnlineCount() over every row, including rows hidden by a search filter.
            int online = temp.Sum(user => user.userNode.GetOnlineCount());
            UpdateUserCount(online);
        }

        private void UpdateUserCount(int online)
        {
            //群人数为0时，隐藏人数
            if (_listUsers == null || _listUsers.Count == 0)
            {
                // With no members the method returns before touching the label, so the label keeps
                // its previous text and nothing is sorted.
                return;
            }
            // For example, if GetGroupHint() returns "X" and there are 3 online out of 10 rows,
            // the label reads "X成员[3/10]".
            var hintContent = string.Format("{0}成员[{1}/{2}]", GetGroupHint(), online, _listUsers.Count);
            chatGroupWindow.LblGroupCount.Content = hintContent;
            // Re-sorts the rows after every recount, so a status or membership change can move
            // rows.
            _listUsers.Sort();
        }

        protected virtual string GetGroupHint()
        {
            return string.Empty;
        }

        #endregion

        /// <summary>
        /// 用户头像改变
        /// </summary>
        private void UserHeaderChange(string userNo)
        {
            // Matches on nodeName rather than id and stops after the first matching row.
            var temp = _listUsers.ToList();
            foreach (var chatUser in temp)
            {
                if (chatUser.userNode.nodeName == userNo)
                {
                    chatUser.UserHeaderChange();
                    break;
                }
            }
        }

        #region 更新成员 信息

        /// <summary>
        /// 初始化讨论组基础信息
        /// </summary>
        private void InitGroupInfo()
        {
            // If the group model no longer exists, the window closes instead of loading members.
            var gvo = GroupFactory.GetGroupModel(_targetID);
            if (gvo == null)
            {
                WMbtClose_Click(null, null);
                return;
            }
            _groupVo = gvo;
            // Rebinding the same collection is harmless; the list view shows the rows added by
            // RefreshMember below.
            chatGroupWindow.LvGroupUser.ItemsSource = _listUsers;
            // The subclass hook runs before the member list is rebuilt.
            InitGroup(gvo);
            RefreshMember(gvo.Members);

        }

        /// <summary>
        /// 初始化群信息
        /// </summary>
        protected virtual void InitGroup(GroupInfoModelBase gvo)
        {

        }

        /// <summary>
        /// 刷新成员列表
        /// </summary>
        private void RefreshMember(List<Member> users)
        {
            // Passes the parameterless UpdateUserCount, which recounts online users from the
            // rebuilt rows.
            RefreshMember(users, _listUsers, _membersList, UpdateUserCount);
        }

        /// <summary>
        /// 增加或减少成员，只有群
        /// </summary>
        private void RefreshMember(string uid, bool add, GroupUserRole userRole)
        {
            // The count, the member hint and the role hook run only when the list actually
            // changed. A duplicate add or a removal of an unknown user therefore produces no UI
            // update.
            bool isRefreshUI = RefreshMember(uid, add, _listUsers, _membersList, userRole);
            if (isRefreshUI)
            {
                UpdateUserCount();
                RefreshMemberHint(uid, add);
                UpdateUserRole(userRole, uid);
            }

        }

        protected virtual void UpdateUserRole(GroupUserRole userRole, string userId)
        {

        }

        protected virtual void RefreshMemberHint(string userNo, bool add)
        {

        }

        /// <summary>
        /// 用成员清单重建成员列表
        /// </summary>
        private void RefreshMember(List<Member> users, ObservableCollection<GroupNodeVO> listUsers, List<string> membersList, Action updateCount)
        {
            // Both lists are cleared together and refilled through AddMember. Duplicate or
            // unresolvable user numbers in users are skipped, and the count is updated once at the
            // end.
            listUsers.Clear();
            membersList.Clear();
            foreach (var member in users)
            {
                AddMember(member.UserNo, member.UserRole, listUsers, membersList);
            }
            updateCount();
        }

        /// <summary>
        /// 增加或移出一个成员，返回成员列表是否改变
        /// </summary>
        private bool RefreshMember(string uid, bool add, ObservableCollection<GroupNodeVO> listUsers, List<string> membersList, GroupUserRole userRole)
        {
            // Example: a user already listed with a member role arrives with an admin role. The
            // row's role is changed, every row is flagged to rebuild its context menu, and true is
            // returned. If the role is unchanged, AddMember returns false because the number is
            // already in membersList.
            if (add)
            {
                // A listed member's new role (admin set or taken back, a hand-over) changes the row
                // and, through the menus, what each row offers.
                var listed = listUsers.FirstOrDefault(m => m.userNode.id == uid);
                if (listed != null && listed.UserRole != userRole)
                {
                    listed.UserRole = userRole;
                    // Flags all rows, not just the changed one, because menu items can depend on
                    // the roles of both the clicked user and others.
                    listUsers.ToList().ForEach(m => m.RefreshContextMenu = true);
                    return true;
                }
                return AddMember(uid, userRole, listUsers, membersList);
            }
            // The number is dropped from membersList even when no row exists. True is returned
            // only if a row was actually removed.
            membersList.Remove(uid);
            var node = listUsers.FirstOrDefault(m => m.userNode.id == uid);
            if (node == null)
            {
                return false;
            }
            listUsers.Remove(node);
            return true;
        }

        private bool AddMember(string userNo, GroupUserRole userRole, ObservableCollection<GroupNodeVO> listUsers, List<string> membersList)
        {
            // Empty numbers and numbers already in membersList are rejected, which keeps each user
            // to a single row.
            if (string.IsNullOrEmpty(userNo) || membersList.Contains(userNo))
            {
                return false;
            }
            // The organisation tree is tried first. If it has no node, a node is built from the
            // user proxy's record. A number unknown to both adds nothing and returns false.
            var nodes = OrganizationDataProxy.Instance.GetNode(userNo);
            PropertyNodeItem userNode = nodes != null ? nodes.FirstOrDefault() : null;
            if (userNode == null)
            {
                var user = _userProxy.GetUserBy(userNo);
                if (user == null)
                {
                    return false;
                }
                userNode = WelriLix.Common.Login.OrganDataHelper.CreateItem(user);
            }
            // The number list and the rows are always added together, so membersList stays in step
            // with _listUsers.
            membersList.Add(userNo);
            listUsers.Add(new GroupNodeVO { userNode = userNode, DisplayName = userNode.DisplayName, UserRole = userRole });
            return true;
        }

        /// <summary>
        /// 选择要加入的成员（现有成员不能去掉），确定后由 GroupMemberChangedCommand 加入
        /// </summary>
        protected void GroupAddUser(UserSelectType selectType, List<string> members)
        {
            var view = new WelriLix.Views.UserSelectView();
            // The view model receives a copy of members as its initial selection and the caller's
            // own list as membersList.
            view.DataContext = new WelriLix.ViewModels.UserSelectViewModel(selectType, members.ToList(), _targetID, membersList: members);
            view.ShowActivated = true;
            ShowWindow(view);
        }

        /// <summary>
        /// 打开和成员的单聊窗口
        /// </summary>
        private void OpenChat(string userNo)
        {
            // The chat window is opened by whoever handles OPEN_CHAT_WIN, given the user number.
            SendNotification(WelriLix.core.LocalCmdType.OPEN_CHAT_WIN, userNo);
        }

        /// <summary>
        /// 更新新的信息,在群或讨论组有改变时
        /// </summary>
        private void UpdateInfo()
        {
            // Closes the window if the group has disappeared. Otherwise InitGroup gets the model
            // stored by InitGroupInfo, not a freshly fetched one.
            if (GroupFactory.GetGroupModel(_targetID) == null)
            {
                WMbtClose_Click(null, null);
                return;
            }
            InitGroup(_groupVo);
            // Iterates a copy because entries are removed from _membersList inside the loop. Users
            // the proxy no longer returns, or whose RemoveTag is 1, lose their row. No new members
            // are added here.
            foreach (var userNo in _membersList.ToList())
            {
                var user = _userProxy.GetUserBy(userNo);
                if (user == null || user.RemoveTag == 1)
                {
                    _membersList.Remove(userNo);
                    var tempUser = _listUsers.FirstOrDefault(m => m.userNode.id == userNo);
                    if (tempUser != null)
                    {
                        _listUsers.Remove(tempUser);
                    }
                }
            }
            UpdateUserCount();
        }

        #endregion

        #region 菜单,用户列表双击等
        /// <summary>
        /// 菜单事件处理
        /// </summary>
        private void InitContextMenu()
        {
            // The right-click handler is attached here rather than in InitUI, and Dispose does not
            // detach it.
            chatGroupWindow.LvGroupUser.PreviewMouseRightButtonDown += LvGroupUserOnPreviewMouseRightButtonDown;
        }

        /// <summary>
        /// 右键菜单
        /// </summary>
        private void LvGroupUserOnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up from the clicked element to its ListViewItem; clicks outside any row are
            // ignored.
            var item = this.VisualUpwardSearch<ListViewItem>(e.OriginalSource);
            if (item == null)
            {
                return;
            }
            // Selecting the row matters because the menu's handlers act on
            // GetSelectUserGroupNode(), not on the node captured here.
            item.IsSelected = true;
            e.Handled = true;
            var groupNode = item.DataContext as GroupNodeVO;
            if (groupNode == null)
            {
                return;
            }
            // A row flagged by a role change drops its cached menu, so the menu is rebuilt below.
            // Otherwise the first menu built for the row is reused.
            if (groupNode.RefreshContextMenu)
            {
                item.ContextMenu = null;
                groupNode.RefreshContextMenu = false;
            }
            if (item.ContextMenu != null)
            {
                return;
            }

            item.ContextMenu = CreateUserItemContextMenu(groupNode);
        }

        /// <summary>
        /// 用户信息双击
        /// </summary>
        protected void UserItemMouseClick(MouseButtonEventArgs e)
        {
            // Handles the click only when it lands on a row. A single click selects it, a double
            // click opens a chat with the trimmed user id, and higher click counts do nothing but
            // are still marked handled.
            var item = this.VisualUpwardSearch<ListViewItem>(e.OriginalSource);
            if (item == null)
            {
                return;
            }
            e.Handled = true;
            if (e.ClickCount == 1)
            {
                item.IsSelected = true;
                return;
            }
            if (e.ClickCount == 2)
            {
                var groupNode = item.DataContext as GroupNodeVO;
                if (groupNode == null)
                {
                    return;
                }
                var no = groupNode.userNode.id.Trim();
                OpenChat(no);
            }
        }

        protected virtual ContextMenu CreateUserItemContextMenu(GroupNodeVO groupNode)
        {
            // Every row gets the view-profile item. The send-message item is left out for the
            // current user's own row.
            var menu = new ContextMenu();
            var viewMenuItem = new MenuItem();
            viewMenuItem.Header = "查看资料";
            viewMenuItem.Click += (sender, args) =>
            {
                var groupUser = GetSelectUserGroupNode();
                if (groupUser == null)
                {
                    return;
                }
                SendNotification(NotificationName._showUserInfo, groupUser.userNode.id);
            };
            menu.Items.Add(viewMenuItem);
            if (groupNode.userNode.id != UserProxy.Instance.CurrentUserNo)
            {
                var sendMessageItem = new MenuItem();
                sendMessageItem.Header = "发送消息";
                sendMessageItem.Click += (sender, args) =>
                {
                    var groupUser = GetSelectUserGroupNode();
                    if (groupUser == null)
                    {
                        return;
                    }
                    OpenChat(groupUser.userNode.id);
                };
                menu.Items.Add(sendMessageItem);
            }
            return menu;
        }

        /// <summary>
        /// 用户列表有没有用户选中
        /// </summary>
        protected GroupNodeVO GetSelectUserGroupNode()
        {
            // Returns null when no row is selected or the selected item is not a GroupNodeVO.
            return chatGroupWindow.LvGroupUser.SelectedItem as GroupNodeVO;
        }

        #endregion
    }
}
