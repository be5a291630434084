/*
 * Handles the main window's group and discussion actions: creating user groups and discussion
 * groups, renaming, opening the notice send and receive windows, and the progress dialog shown
 * while leaving discussions. Each user action first checks whether the current user is offline
 * and, if so, shows a prompt and stops. The notice send window and the exit-discussion dialog are
 * kept in fields that are cleared when they close, so later calls either reuse the open window or
 * build a new one. The partial hooks wire the two create menu items, register the ExitDiscussHint
 * messenger handler and give the discussion control its view model.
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
using WelriLix.Views.MainDiscuss;
using WelriLix.ViewModels.MainDiscuss;
using WelriLix.ViewModels.Common;
using agsXMPP.protocol.client;
using UpdateDetection.Model;
using WelriLix.ViewModels.Notice;
using UpdateDetection;
using WelriLix.mvc.Common.Update;
using agsXMPP;
using WelriLix.Services;
using WelriLix.ViewModels.Live;
using WelriLix.PlainObject.Live;

namespace WelriLix.mediators
{
    public partial class MainWindowMediator
    {
        /// <summary>
        /// Offline users, and users whose right list is null, empty or lacks the entry "1", only
        /// get a prompt. Otherwise a non-modal selection window opens in group-create mode, and
        /// each click opens a new one.
        /// </summary>
        public void addUserGroup_Click(object sender, EventArgs e)
        {
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能创建群。");
                return;
            }
            List<string> list = AppInitProxy.Instance.RightList;
            if (list == null || list.Count < 1 || !list.Contains("1"))
            {
                PromptMsg("您没有群管理权限，建议与管理员联系。");
                return;
            }
            var view = new UserSelectView()
            {
                DataContext = new UserSelectViewModel(UserSelectType.GroupCreate, null, null, null, null),
                ShowActivated = true
            };
            view.Show();
        }

        /// <summary>
        ///新添讨论组 
        /// </summary>
        public void addDiscussGroup_Click(object sender, EventArgs e)
        {
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能创建讨论组。");
                return;
            }

            // CreateDiscussHelper both decides whether creation is allowed and supplies the hint
            // shown in a dialog when it is refused.
            if (!CreateDiscussHelper.CanCreateDiscuss())
            {
                ShowDialog(CreateDiscussHelper.NotCreateDiscussHint, "提示");
                return;
            }
            var view = new UserSelectView()
            {
                DataContext = new UserSelectViewModel(UserSelectType.DiscussCreate, null, null, null, null),
                ShowActivated = true
            };
            view.Show();
        }

        /// <summary>
        /// 修改讨论组主题
        /// </summary>
        /// <param name="groupName">groupname</param>
        public void ModifyDiscussSubject(string groupName)
        {
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能\u200B修改讨论组主题。");
                return;
            }
            // A null or empty name returns without showing any message.
            if (String.IsNullOrEmpty(groupName))
            {
                return;
            }

            // The window type name serves as the instance key. Passing false as the mediator's
            // third argument is what separates this path from the group rename menu, which passes
            // true to the same dialog.
            UpdateDiscussGroupSubject win = _popWindowMangerProxy.CreateInstance(POPWindowType.UpdateDiscussGroupSubject, POPWindowType.UpdateDiscussGroupSubject.ToString()) as UpdateDiscussGroupSubject;
            _facde.RegistMediator(new UpdateDiscussGroupSubjectMediator(win, groupName, false));
            ShowWindow(win);
        }

        /// <summary>
        /// 修改群名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void modifyGroupDisplayName_menu_Click(object sender, EventArgs e)
        {
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能\u200B修改群名称。");
                return;
            }
            // The rename applies to the group selected in the user group list. With nothing
            // selected, or a selection that is not a GroupInfoModelBase, it does nothing.
            GroupInfoModelBase group = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
            if (group == null)
            {
                return;
            }
            string groupName = group.GroupName;
            UpdateDiscussGroupSubject win = _popWindowMangerProxy.CreateInstance(POPWindowType.UpdateDiscussGroupSubject, POPWindowType.UpdateDiscussGroupSubject.ToString()) as UpdateDiscussGroupSubject;
            _facde.RegistMediator(new UpdateDiscussGroupSubjectMediator(win, groupName, true));
            ShowWindow(win);
        }

        partial void CreateSendNoticeWindow(List<string> members)
        {
            // Only one send window exists at a time. A second call just brings the open window
            // forward and ignores the new member list.
            if (winSendNotice == null)
            {
                winSendNotice = new NoticeSendView(members);
                // Clearing the field on close lets the next call build a fresh window.
                winSendNotice.Closed += (sender, args) => winSendNotice = null;
                winSendNotice.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                winSendNotice.Show();
            }
            else
            {
                winSendNotice.Activate();
            }
        }

        /// <summary>
        /// Accepts either a notice model or a message id, whose text form is looked up in the
        /// message cache.
        /// </summary>
        partial void CreateRecevieNoticeWindow(object obj)
        {
            IChatMessageModel model = null;
            if (obj is WelriLix.PlainObject.Sqlite.noticeMessageModel)
            {
                model = obj as WelriLix.PlainObject.Sqlite.noticeMessageModel;
            }
            else
            {
                string messageGuid = obj.ToString();
                var messageList = WelriLix.proxys.MessageCatcheProxy.Instance.ReadMessage(messageGuid);
                if (messageList != null && messageList.Count > 0)
                {
                    model = messageList[0];
                    XMPPServerProxy.Instance.SendReceiptMessage(messageGuid, MessageType.notice);
                }
            }
            if (model == null)
            {
                return;
            }
            NoticeReceiveView view = new NoticeReceiveView();

            var viewModel = new NoticeReceiveViewModel();
            viewModel.LoadNoticeMessage(model);
            view.DataContext = viewModel;
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            view.Show();
        }

        /// <summary>
        /// Driven by ExitDiscussHint messages. A close request closes the dialog through its view
        /// model and drops the field; any other message updates the total and current counts on the
        /// dialog.
        /// </summary>
        private void ExitDiscussHint(ExitDiscussHintParam param)
        {
            ExitDiscussHintViewModel exitDiscussModel = CreateExitDiscussView();
            if (param.IsClose)
            {
                exitDiscussModel.Close();
                exitDiscussView = null;
            }
            else
            {
                exitDiscussModel.TotalCount = param.Count;
                exitDiscussModel.CurrentCount = param.CurrentCount;
            }
        }

        /// <summary>
        /// On first use, creates the dialog, sets the main window as its owner and shows it. Later
        /// calls return the existing view model.
        /// </summary>
        private ExitDiscussHintViewModel CreateExitDiscussView()
        {
            if (exitDiscussView == null)
            {
                exitDiscussView = new ExitDiscussHintView();

                exitDiscussView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                exitDiscussView.Owner = this.getUI();
                exitDiscussView.DataContext = new ExitDiscussHintViewModel();
                ShowWindow(exitDiscussView);
            }
            return exitDiscussView.DataContext as ExitDiscussHintViewModel;
        }

        private NoticeSendView winSendNotice;

        partial void RegistGroupMessengers()
        {
            Messenger.Default.Register<ExitDiscussHintParam>(this, MessengerTokenEnum.ExitDiscussHint, ExitDiscussHint);
        }

        partial void HookGroupHandlers()
        {
            // The handlers take EventArgs, which RoutedEventHandler accepts because
            // RoutedEventArgs derives from EventArgs.
            _UI.spCreateUserGroupMenuItem.Click += new RoutedEventHandler(addUserGroup_Click);
            _UI.spCreateDiscusssionMenuItem.Click += new RoutedEventHandler(addDiscussGroup_Click);
        }

        partial void InitDiscussControl()
        {
            _UI.DiscussControl.DataContext = new WelriLix.ViewModels.MainDiscuss.MainDiscussViewModel();
        }

        private ExitDiscussHintView exitDiscussView;
    }
}
