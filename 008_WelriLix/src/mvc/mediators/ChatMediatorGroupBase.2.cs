/*
 * Runs the chat window for a group conversation: it keeps the member list, the online count label,
 * the search filter and the member context menus in step with notifications about status, member,
 * subject and group changes. RegistSubMediator loads the group through InitGroupInfo, which binds
 * _listUsers to the member ListView and fills it. After that, member changes update _listUsers and
 * _membersList in place through the base RefreshMember overloads. Each status or membership change
 * ends in UpdateUserCount, which rewrites the count label and re-sorts the list. Subclasses fill
 * in the empty virtual hooks for group name, hint text, role and join/leave messages.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.mediators;
using WelriLix.mvc.Common.Update;
using WelriLix.mvc.core;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using WelriLix.mvc.proxys.GroupDir;
using System.Linq;
using WelriLix.ViewModels.Meeting;

namespace WelriLix.mvc.mediators {
    public abstract class ChatMediatorGroupBase : ChatMediatorBase {
        /// <summary>
        /// The same window as chatWindow, seen through its group interface; every member list,
        /// search box and button handler in this class goes through it.
        /// </summary>
        private IChatWindowGroupCommonElement chatGroupWindow;

		/// <summary>
		/// The group model found by InitGroupInfo, kept for later use by UpdateInfo and by
		/// subclasses.
		/// </summary>
		protected GroupInfoModelBase _groupVo;
		/// <summary>
		/// The member rows shown in the ListView; it is created once and only cleared or edited, so
		/// the ListView binding and the search filter stay attached to the same instance.
		/// </summary>
		private ObservableCollection<GroupNodeVO> _listUsers = new ObservableCollection<GroupNodeVO>();

		/// <summary>
		/// Member ids kept alongside _listUsers; UpdateInfo walks this list to find members whose
		/// user record is gone.
		/// </summary>
		protected List<string> _membersList = new List<string>();

		public ChatMediatorGroupBase(string key, Window ui, string ID)
				: base(key, ui, ID) {
			chatGroupWindow = chatWindow as IChatWindowGroupCommonElement;
		}

		/// <summary>
		/// Adds the group notifications to the base list so that RefreshUI below receives them.
		/// </summary>
		public override List<string> LstNotification() {
			List<string> lst = base.LstNotification();
			lst.Add("UnKownUserStatusChange");
			lst.Add("_userStatusChange");
			lst.Add("UserHeaderChanged");
			lst.Add("_memberChanged");
			lst.Add("_subjectChanged");
			lst.Add("_groupChanged");
			lst.Add("_orgDataUpdateOk");
			return lst;
		}

		/// <summary>
		/// The base class handles shared chat notifications first; the cases below only handle
		/// group ones. Status cases refresh the online count as well, because a status change can
		/// move a member between online and offline.
		/// </summary>
		public override void RefreshUI(WelriLix.core.INotification action) {
			base.RefreshUI(action);
			switch (action.GetNotificationType()) {
			case "UnKownUserStatusChange":
				UpdateUnKnowUserStatus(action.GetBody() as State);
				UpdateUserCount();
				break;
			case "UserHeaderChanged":
				UserHeaderChange(action.GetBody().ToString());
				break;
			case "_userStatusChange":
				UpdateUserStatus(action.GetBody() as State);
				UpdateUserCount();
				break;
			// A member change with no group name cannot be matched to any window, so the whole
			// member list is reloaded from the group model.
			case "_memberChanged":
				MemberChangedArgs memberArgs = action.GetBody() as MemberChangedArgs;
				if (memberArgs.GroupName == null) {
					//服务器诡异情况，需刷新成员
					InitGroupInfo();
					break;
				}
				// Only changes for this window's group are applied; a change with no user id is
				// also handled by a full reload.
				if (memberArgs.GroupName == _targetID) {
					if (memberArgs.UserJid != null) {
						this.RefreshMember(memberArgs.UserNo, memberArgs.Add, memberArgs.UserRole);
					} else {
						//服务器诡异情况，需刷新成员
						InitGroupInfo();
					}
				}
				break;
			// Only a removal (IsAdd false) of this same group closes the window; additions and
			// other groups are ignored.
			case "_groupChanged":
				GroupChangedArgs groupArgs = action.GetBody() as GroupChangedArgs;
				if (groupArgs != null) {
					if (!groupArgs.IsAdd) {
						if (groupArgs.GroupName == _targetID) {
							CloseWindow();
						}
					}
				}
				break;
			case "_orgDataUpdateOk":
				UpdateInfo();
				break;
			case "_subjectChanged":
				// For a subject change the body is the group id, so it is compared with _targetID
				// before the name is refreshed.
				if (action.GetBody().ToString() == _targetID) {
					RefreshGroupName();
				}
				break;
			}
		}

		protected virtual void RefreshGroupName() {

		}

		/// <summary>
		/// Detaches the handlers added in InitUI and empties both member collections before the
		/// base cleanup.
		/// </summary>
		public override void Dispose() {
			chatGroupWindow.LvGroupUser.PreviewMouseLeftButtonDown -= LvGroupUserOnPreviewMouseLeftButtonDown;
			chatGroupWindow.SearchTextBox.SearchTextChanged -= SearchTextBoxOnSearchTextChanged;

			_membersList.Clear();
			_listUsers.Clear();
			base.Dispose();
		}

		protected override void InitUI() {
			base.InitUI();

			chatGroupWindow.LvGroupUser.PreviewMouseLeftButtonDown += LvGroupUserOnPreviewMouseLeftButtonDown;
			chatGroupWindow.SearchTextBox.SearchTextChanged += SearchTextBoxOnSearchTextChanged;

			// The meeting button stays in its default state and gets no handler unless scheduling
			// meetings is allowed.
			if (MeetingExtension.GetCanScheduleMeeting()) {
				chatGroupWindow.BtnCreateMetting.Visibility = Visibility.Visible;
				chatGroupWindow.BtnCreateMetting.PreviewMouseLeftButtonDown += BtnCreateMettingMouseLeftButtonDown;
			}

			chatGroupWindow.BtnCreatePrjTask.PreviewMouseLeftButtonDown += BtnCreatePrjTaskButtonDown;
		}
		private void BtnCreatePrjTaskButtonDown(object sender,  MouseButtonEventArgs e) {
			// Takes ids from every member in _listUsers, not only those the search filter shows.
			var userIds = _listUsers.ToList().Select(m => m.userNode.id);
			ChatProcess2.OpenSMEsisProjectTask(_targetID, userIds.ToList());
		}
		private void BtnCreateMettingMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			MeetingExtension.ScheduleMeeting(_listUsers.ToList().Select(m => m.userNode));
		}

		/// <summary>
		/// Filters the ListView's default collection view of _listUsers, which is the same view the
		/// list shows. An empty box removes the filter. Otherwise the text is lower-cased once, and
		/// each row passes when IsSearch matches. For example, "zh" keeps members whose pinyin list
		/// has an entry containing "zh".
		/// </summary>
		private void SearchTextBoxOnSearchTextChanged(object sender, RoutedEventArgs e) {
			var str = chatGroupWindow.SearchTextBox.Text;
			var defaultView = System.Windows.Data.CollectionViewSource.GetDefaultView(_listUsers);

			if (string.IsNullOrEmpty(str)) {
				defaultView.Filter = null;
				return;
			}

			str = str.ToLower();
			defaultView.Filter = o => {
				var node = o as GroupNodeVO;

				if (node == null) return false;

				return IsSearch(node,str);
			};
		}

		private bool IsSearch(GroupNodeVO node,string text)
		{
			// True when any entry in the member's DisplayNamePinYin list contains the text; the
			// match is a plain case-sensitive substring test.
			var d = node.userNode.DisplayNamePinYin.Exists(m => m.Contains(text));
			return d;
		}

		/// <summary>
		/// The member list has to be loaded before the context menu handler goes on the same
		/// ListView.
		/// </summary>
		protected override void RegistSubMediator() {
			base.RegistSubMediator();
			InitGroupInfo();
			InitContextMenu();
		}

		private void LvGroupUserOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
			UserItemMouseClick(e);
		}

		/// <summary>
		/// Unlike UpdateUserStatus, this writes the phone flag and status straight onto the
		/// matching member; unknown ids are ignored.
		/// </summary>
		protected void UpdateUnKnowUserStatus(State state) {
			if (_listUsers == null)
				return;

			var groupNode = _listUsers.ToList().FirstOrDefault(m => m.userNode.id == state.UserNo);

			if (groupNode == null)
				return;

			groupNode.userNode.IsPhone = state.IsPhone;
			groupNode.userNode.Status = state.UserState;
		}

		/// <summary>
		/// Only the matching member's header is refreshed; its status fields are left as they are.
		/// </summary>
		private void UpdateUserStatus(State st) {
			if (_listUsers == null)
				return;

			var groupNode = _listUsers.ToList().FirstOrDefault(m => m.userNode.id == st.UserNo);

			if (groupNode == null)
				return;

			groupNode.UserHeaderChange();
		}

		/// <summary>
		/// Adds up GetOnlineCount over all members and skips null rows or rows with no user node.
		/// Example: three members returning 1, 0 and 1 give 2.
		/// </summary>
		private void UpdateUserCount() {
			var items = _listUsers.ToList();
			var onlinecount = 0;
			items.ForEach(p => {
				if (p == null || p.userNode == null)
					return;
				onlinecount += p.userNode.GetOnlineCount();
			});
			UpdateUserCount(onlinecount);
		}

		/// <summary>
		/// An empty list leaves the label as it was. Otherwise the label reads hint +
		/// members[online/total]; for example, with an empty hint, 2 of 5 gives "成员[2/5]".
		/// </summary>
		private void UpdateUserCount(int online) {
			if (_listUsers == null || _listUsers.Count == 0)
				return;

			var str = string.Format("{0}成员[{1}/{2}]", GetGroupHint(), online, _listUsers.Count);
			
			chatGroupWindow.LblGroupCount.Content = str;
			_listUsers.Sort();
		}

		protected virtual string GetGroupHint() {
			return String.Empty;
		}

		/// <summary>
		/// Stops at the first member whose id matches; iterating over a copy keeps the loop
		/// independent of later changes to the collection.
		/// </summary>
		private void UserHeaderChange(string userNo) {
			// ReSharper disable once LoopCanBeConvertedToQuery
			foreach (var groupNode in _listUsers.ToList()) {
				if (groupNode.userNode.GetId() == userNo) {
					groupNode.UserHeaderChange();
					return;
				}
			}
		}

		/// <summary>
		/// A group the factory no longer knows closes the window. Otherwise the ItemsSource is
		/// bound before the members are added, so rows show as they are filled.
		/// </summary>
		private void InitGroupInfo() {
			var group = GroupFactory.GetGroupModel(_targetID);
			if (group == null) {
				WMbtClose_Click(null, null);
				return;
			}
			_groupVo = group;
			chatGroupWindow.LvGroupUser.ItemsSource = _listUsers;
			InitGroup(group);
			# region Populate Group Users

			RefreshMember(group.Members);

			#endregion Populate Group Users
		}

		protected virtual void InitGroup(GroupInfoModelBase gvo) {
			
		}

		/// <summary>
		/// Passes both collections and UpdateUserCount to the base so the count is refreshed after
		/// a bulk load.
		/// </summary>
		private void RefreshMember(List<Member> users) {
			base.RefreshMember(users, _listUsers, _membersList, UpdateUserCount);
		}

		/// <summary>
		/// The base call reports whether anything changed; the count, the join/leave hint and the
		/// role hook run only when it returns true.
		/// </summary>
		private void RefreshMember(string uid, bool add, GroupUserRole userRole) {
			var b = this.RefreshMember(uid, add, _listUsers, _membersList, userRole);
			if (b) {
				UpdateUserCount();
				RefreshMemberHint(uid, add);
				UpdateUserRole(userRole, uid);
			}
		}

		protected virtual void UpdateUserRole(GroupUserRole userRole, string userId) { }

		protected virtual void RefreshMemberHint(string userNo, bool add) {
		}

		/// <summary>
		/// Runs after organisation data updates. It drops every member whose user record is missing
		/// or has RemoveTag set to 1 from both collections, then refreshes the count. The loop runs
		/// over a copy because it removes from _membersList.
		/// </summary>
		private void UpdateInfo() {
			var group = GroupFactory.GetGroupModel(_targetID);
			if (group == null) {
				WMbtClose_Click(null, null);
				return;
			}
			InitGroup(_groupVo);
			#region remove users

			foreach (var userNo in _membersList.ToList()) {
				var user = _userProxy.GetUserBy(userNo);
				if ((user == null) || (user.RemoveTag == 1)) {
					_membersList.Remove(userNo);

					var ugvo = _listUsers.FirstOrDefault(m => m.userNode.id == userNo);
					if (ugvo != null) {
						_listUsers.Remove(ugvo);
					}
				}
			}
			UpdateUserCount();

			#endregion
		}

		private void InitContextMenu() {
			chatGroupWindow.LvGroupUser.PreviewMouseRightButtonDown += LvGroupUserOnPreviewMouseRightButtonDown;
		}

		/// <summary>
		/// Selects the right-clicked row and marks the event handled. The menu is built lazily and
		/// kept on the row; setting RefreshContextMenu on the row's node forces one rebuild on the
		/// next right-click.
		/// </summary>
		private void LvGroupUserOnPreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e) {
			var item = this.VisualUpwardSearch<ListViewItem>(e.OriginalSource) as ListViewItem;
			if (item == null) {
				return;
			}
			item.IsSelected = true;
			e.Handled = true;
			var groupNodeVo = item.DataContext as GroupNodeVO;
			if (groupNodeVo == null) {
				return;
			}
			if (groupNodeVo.RefreshContextMenu) {
				item.ContextMenu = null;
				groupNodeVo.RefreshContextMenu = false;
			}
			if (item.ContextMenu != null) {
				return;
			}
			item.ContextMenu = CreateUserItemContextMenu(groupNodeVo);
		}

		/// <summary>
		/// A single click selects the row; a double click opens a one-to-one chat with the member,
		/// using the trimmed id.
		/// </summary>
		protected void UserItemMouseClick(MouseButtonEventArgs e) {
			var item = this.VisualUpwardSearch<ListViewItem>(e.OriginalSource) as ListViewItem;
			if (item == null) {
				return;
			}
			e.Handled =true;

			if (e.ClickCount == 1) {
				item.IsSelected = true;
			} else if (e.ClickCount == 2) {
				var userNode = item.DataContext as GroupNodeVO;
				if (userNode == null) {
					return;
				}
				var userId = userNode.userNode.id.Trim();
				OpenChat(userId);
			}
		}

		/// <summary>
		/// The click handlers read the ListView's selected item when clicked, not groupNode; this
		/// works because the right-click handler selects the row before the menu opens. The
		/// send-message entry is left out for the current user's own row.
		/// </summary>
		protected virtual ContextMenu CreateUserItemContextMenu(GroupNodeVO groupNode) {
			var menu = new ContextMenu();
			var menuViewInfo = new MenuItem();
			menuViewInfo.Header = "查看资料";
			menuViewInfo.Click += (sender, args) => {
				var item = GetSelectUserGroupNode();
				if (item == null) {
					return;
				}
				SendNotification("_showUserInfo", item.userNode.id);
			};
			menu.Items.Add(menuViewInfo);

			if (groupNode.userNode.id != UserProxy.Instance.CurrentUserNo) {
				var menuSendMessage = new MenuItem();
				menuSendMessage.Header = "发送消息";
				menuSendMessage.Click += (sender, args) => {
					var item = GetSelectUserGroupNode();
					if (item == null) {
						return;
					}
					OpenChat(item.userNode.id);
				};
				menu.Items.Add(menuSendMessage);
			}
			return menu;
		}

		/// <summary>
		/// Null when nothing is selected or the selected item is not a GroupNodeVO.
		/// </summary>
		protected GroupNodeVO GetSelectUserGroupNode() {
			return chatGroupWindow.LvGroupUser.SelectedItem as GroupNodeVO;
		}
    }
}
