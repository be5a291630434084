/*
 * Main-window handlers for opening chats, user info, the message manager and chat history. Clicks
 * in the organization tree, double clicks in the recent-conversation list and read-message events
 * from two sources mostly end in ChatProcess2.OpenWindow, whose first argument picks group (true)
 * or one-to-one (false). CreateWindow keys pop windows by target id. It drops a cached entry whose
 * window is no longer open, then either builds a new window with its mediator or brings the
 * existing one to the front. HookChatHandlers wires the view and both read-message events.
 * InitChatDirectories points ChatProcess2's static folders at the current user's directories.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Documents;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Views;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Login;
using WelriLix.mvc;
using WelriLix.mvc.Common;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.Dialog;
using WelriLix.mvc.mediators;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Service;
using WelriLix.ViewModels;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.messagemanager;
using WelriLix.Views.MainDiscuss;
using WelriLix.Views.ChatHistory;
using WelriLix.ViewModels.Common;
using agsXMPP.protocol.client;
using UpdateDetection.Model;
using UpdateDetection;
using WelriLix.mvc.Common.Update;
using agsXMPP;
using WelriLix.Services;
using WelriLix.ViewModels.Live;
using WelriLix.ViewModels.ChatHistory;
using WelriLix.PlainObject.Live;

namespace WelriLix.mediators
{
    public partial class MainWindowMediator
    {
        void btnMessageManger_Click(object sender, RoutedEventArgs e)
        {
            // The window is opened before the system menu popup is closed.
            OpenMessageManager();
            this._UI.pupSysMenu.IsOpen = false;
        }

        public void OpenMessageManager(ShowMessageRecordArgs args = null)
        {
            Window swin = _popWindowMangerProxy.GetWindow(POPWindowType.MessageManage.ToString());
            if (swin == null)
            {
                // On first creation the mediator is registered and the owner is set. Args, when
                // given, are passed on in both branches, so a null args value just opens or raises
                // the window.
                swin = _popWindowMangerProxy.CreateInstance(POPWindowType.MessageManage, POPWindowType.MessageManage.ToString());
                MessageManageMediator medMessageManage = new MessageManageMediator(swin as MessageManage);
                _facde.RegistMediator(medMessageManage);
                swin.Owner = this.getUI();
                if (args != null)
                {
                    medMessageManage.ShowMessageRecord(args);
                }
            }
            else
            {
                // Finds the existing mediator by the same type-name key that was used to look up
                // the window.
                MessageManageMediator med = _facde.GetMediator(POPWindowType.MessageManage.ToString()) as MessageManageMediator;
                if (swin.WindowState == WindowState.Minimized)
                {
                    swin.WindowState = WindowState.Normal;
                }
                if (args != null)
                {
                    med.ShowMessageRecord(args);
                }
            }
            swin.Activate();
            swin.Show();
        }

        /// <summary>
        /// 机构树右键菜单
        /// </summary>
        /// <param name="action"></param>
        /// <param name="param"></param>
        partial void orgTreeMenuItem_Click(int action, object param)
        {
            PropertyNodeItem item = param as PropertyNodeItem;
            if (item == null)
            {
                return;
            }
            string targetUid = item.id;
            var isUser = item.isUserNode;
            // Action codes: 1 opens a one-to-one chat, 2 shows user info, 3 starts a discussion
            // group, 4 opens the send-notice window. Any other value does nothing.
            if (action == 1)
            {//开始会话
                ChatProcess2.OpenWindow(false, targetUid);

            }
            else if (action == 2)
            {//查看详细
                showUserInfo(targetUid);
            }
            else if (action == 3)
            {
                //开始讨论
                if (!CreateDiscussHelper.CanCreateDiscuss())
                {
                    ShowDialog(CreateDiscussHelper.NotCreateDiscussHint, "提示");
                    return;
                }
                List<string> list = new List<string>();
                List<string> selectedUids = new List<string>();
                string selectedUid = targetUid;
                List<string> selectedProjectGroupIds = new List<string>();
                // The clicked node pre-selects a user when it is a user node, and a project group
                // otherwise; the two lists are passed in different argument positions.
                if (isUser)
                {
                    selectedUids.Add(selectedUid);
                }
                else
                {
                    selectedProjectGroupIds.Add(selectedUid);
                }
                var view = new UserSelectView()
                {
                    DataContext = new UserSelectViewModel(UserSelectType.DiscussCreate, selectedUids, null,
                        selectedProjectGroupIds, null),
                    ShowActivated = true
                };
                view.Show();
            }
            else if (action == 4)
            {
                //发消息
                CreateSendNoticeWindow(new List<string>() { item.id });
            }
        }

        /// <summary>
        /// 讨论组历史会话记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void showHistoryDiscussGroup_menu_Click(object sender, EventArgs e)
        {
            GroupInfoModelBase group;

            // A non-group selection or no selection gives null, and then args is set to null, so
            // the manager opens without showing a record.
            group = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
            ShowMessageRecordArgs args = new ShowMessageRecordArgs();
            args.ChatType = ChatType.GroupTalk;
            args.Target = group;
            if (group == null)
            {
                args = null;
            }
            OpenMessageManager(args);

        }

        /// <summary>
        /// 开始对话
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvOrganList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The click can land on any inner element of the item, so the search walks up the
            // visual tree to the enclosing TreeViewItem. Clicks outside an item are ignored.
            TreeViewItem item = (VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem);
            if (item == null) { return; }
            // Selecting the item first makes SelectedItem below refer to the node that was
            // clicked.
            item.IsSelected = true;
            var senderTreeView = sender as TreeView;
            var node = senderTreeView.SelectedItem as PropertyNodeItem;
            if (node != null)
            {
                if (node.isUserNode)
                {
                    // Only double clicks on user nodes are handled and marked Handled; single
                    // clicks keep their normal selection behaviour.
                    if (e.ClickCount > 1)
                    {
                        e.Handled = true;
                        string currentUserNo = UserProxy.Instance.CurrentUserNo;
                        if (node.id != currentUserNo)
                        {
                            ChatProcess2.OpenWindow(false, node.id);
                        }
                        else
                        {
                            // Double-clicking your own node does not open a chat. It shows your
                            // info window only if one already exists under the UserInfoForm key
                            // plus user number, the same key that showUserInfo uses.
                            Window swin = _popWindowMangerProxy.GetWindow(POPWindowType.UserInfoForm.ToString() + currentUserNo);
                            if (swin != null)
                            {
                                swin.Show();
                            }
                        }
                    }
                }
                else
                {
                    // Non-user nodes toggle expansion on every press, single clicks included.
                    item.IsExpanded = !item.IsExpanded;
                }
            }
        }

        private void OpenHistoryPanel(ChatHistoryListInfo iteminfo)
        {
            if (iteminfo == null)
            {
                return;
            }
            try
            {
                string targetId = iteminfo.targetId;
                // A groupchat message type opens a group window; every other type opens a
                // one-to-one chat.
                ChatProcess2.OpenWindow(iteminfo.Type == MessageType.groupchat, targetId);
            }
            catch (Exception ex)
            {
                // A failure while opening is only logged, so a bad history entry cannot break the
                // list's mouse handling.
                LogHelper.WriteLog(this.GetType(), string.Format("通过历史会话打开窗口失败：targetId:{0} ex:{1}", iteminfo.targetId, ex));
            }
        }

        partial void showUserInfo(String uid)
        {
            // The key joins the window type and the uid, so each user has at most one cached info
            // window. CreateInstance is called with that key on every request.
            String key = POPWindowType.UserInfoForm.ToString() + uid;
            UserInfoForm winUserInfo = _popWindowMangerProxy.CreateInstance(POPWindowType.UserInfoForm, key) as UserInfoForm;
            UserInfoMediator med = new UserInfoMediator(key, winUserInfo, uid, proxys.UserProxy.Instance.CurrentUserNo);
            _facde.RegistMediator(med);
            winUserInfo.Show();
        }

        partial void CreateWindow(string targetId, POPWindowType type)
        {

            switch (type)
            {
                // Guard step: a chat target unknown to UserProxy, or a group or discussion target
                // unknown to GroupFactory, opens nothing. Other window types skip the check.
                case POPWindowType.ChatTalk:
                    if (proxys.UserProxy.Instance.GetUserBy(targetId) == null)
                    {
                        return;
                    }
                    break;
                case POPWindowType.DiscussionGroupTalking:
                case POPWindowType.UserGroupTalking:
                    if (GroupFactory.GetGroupModel(targetId) == null)
                    {
                        return;
                    }
                    break;
                default:
                    break;
            }

            IMediator med = null;
            Window subwin = _popWindowMangerProxy.GetWindow(targetId);
            if (subwin != null)
            {
                // The proxy can still hold a window that has been closed. If it is no longer among
                // the application's open windows, its entry is disposed and a new window is built.
                if (!(Application.Current.Windows.Cast<object>().Any(window => subwin == window)))
                {
                    _popWindowMangerProxy.Dispose(targetId);
                    subwin = null;
                }
            }
            if (subwin == null)
            {
                switch (type)
                {
                    case POPWindowType.ChatTalk:
                        subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.Win_Talking, targetId);
                        med = new WinTalkingMediator(subwin as Win_Talking, targetId, targetId);
                        break;
                    default:
                        // 群、项目群和讨论组的窗口
                        CreateGroupWindow(type, targetId, ref subwin, ref med);
                        if (med == null)
                        {
                            return;
                        }
                        break;
                }
                // The mediator is registered before the window is shown.
                _facde.RegistMediator(med);
                subwin.ShowActivated = true;
                subwin.Activate();
                subwin.Show();
                // The native handle is used to call SetActiveWindow and SetForegroundWindow after
                // the WPF Activate and Show.
                WindowInteropHelper wih = new WindowInteropHelper(subwin);
                IntPtr handle = wih.Handle;
                SetActiveWindow(handle);
                SetForegroundWindow(handle);
            }
            else
            {
                // Reused windows are restored from minimized before they are brought forward.
                if (subwin.WindowState == WindowState.Minimized)
                {
                    subwin.WindowState = WindowState.Normal;
                }
                subwin.Activate();
                WindowInteropHelper wih = new WindowInteropHelper(subwin);
                IntPtr handle = wih.Handle;
                SetActiveWindow(handle);
                SetForegroundWindow(handle);
                med = _facde.GetMediator(targetId);
            }
        }

        void MessagRecivedBoxMediatorOnReadMessageEvent(IChatMessageModel model)
        {
            if (model == null)
            {
                return;
            }
            // Chat models open a one-to-one window, notice models go to the notice window through
            // a notification, and any other model type is treated as a group and opened with the
            // group flag.
            if (model is chatMessageModel)
            {
                ChatProcess2.OpenWindow(false, model.TargetId);
            }
            else if (model is noticeMessageModel)
            {
                //初始化“通知/公告”窗口。
                SendNotification(NotificationsEnum.OpenReceiveNoticeWindow, model);
            }
            else
            {
                string targetId = model.TargetId;
                ChatProcess2.OpenWindow(true, targetId);
            }
        }

        partial void OpenMessageManager(object args)
        {
            // A non-ShowMessageRecordArgs argument becomes null, which just opens the message
            // manager.
            OpenMessageManager(args as ShowMessageRecordArgs);
        }

        partial void HookChatHandlers()
        {
            // 最近会话列表
            _UI.historyList.DisplayMemberPath = "UserName";
            // The list is bound to the shared HistoryItems collection of the IoC-registered
            // ChatHistoryListControlModel.
            _UI.historyList.ItemsSource = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<ChatHistoryListControlModel>().HistoryItems;
            _UI.historyList.PreviewMouseLeftButtonDown += HistoryListOnPreviewMouseLeftButtonDown;
            facde.RegistMediator(new MainOffLineMessageMediator(_UI));
            // The notify-icon and message-box sources share one handler, so reading a message from
            // either place opens the same window.
            AppNotifyIconMediator.ReadMessage += new AppNotifyIconMediator.ReadMessageHandel(MessagRecivedBoxMediatorOnReadMessageEvent);
            MessagRecivedBoxMediator.ReadMessageEvent += new AppNotifyIconMediator.ReadMessageHandel(MessagRecivedBoxMediatorOnReadMessageEvent);
            _UI.OrgMenuItemClick += new OrgTreeMenuItemClick(orgTreeMenuItem_Click);
            _UI.tvOrganList.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(tvOrganList_PreviewMouseLeftButtonDown);
            _UI.miMessageManage.Click += btnMessageManger_Click;
        }

        partial void InitChatDirectories()
        {
            // Every folder is derived from CurrentUserNo, so this must run after the current user
            // is known. It overwrites static ChatProcess2 settings.
            ChatProcess2.TempSaveDir = proxys.UserProxy.Instance.GetUserTempFileDirectory(proxys.UserProxy.Instance.CurrentUserNo);
            ChatProcess2.FileSaveDir = proxys.UserProxy.Instance.GetReceiveFileDirectory(proxys.UserProxy.Instance.CurrentUserNo);
            ChatProcess2.ImageSaveDir = proxys.UserProxy.Instance.GetReceiveImageDirectory(proxys.UserProxy.Instance.CurrentUserNo);
            ChatProcess2.SmallImageDir = proxys.UserProxy.Instance.GetSmallImageDirectory(proxys.UserProxy.Instance.CurrentUserNo);
            ChatProcess2.VoiceSaveDir = proxys.UserProxy.Instance.GetReceiveVoiceImageDirectory(proxys.UserProxy.Instance.CurrentUserNo);
        }

        /// <summary>
        /// 历史会话列表的预览按下左键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void HistoryListOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            try
            {
                ListViewItem item = (VisualUpwardSearch<ListViewItem>(args.OriginalSource as DependencyObject)
                    as ListViewItem);
                if (item == null)
                {
                    return;
                }
                // Every press on an item is marked handled, which stops the ListView's own
                // handling of it. Only a click count of exactly 2 opens the conversation.
                args.Handled = true;
                if (args.ClickCount == 2)
                {
                    ChatHistoryListInfo iteminfo = item.DataContext as ChatHistoryListInfo;
                    OpenHistoryPanel(iteminfo);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so a failure here does not spread out of the
                // input event.
                LogHelper.WriteLog(this.GetType(), "【历史会话列表】异常！行1609###，异常信息：" + ex);
            }

        }
    }
}
