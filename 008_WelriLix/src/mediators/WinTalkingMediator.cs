using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.mvc.proxys;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MessageParam;
using WelriLix.proxys;
using WelriLix.ViewModels;
using WelriLix.Views;

namespace WelriLix.mediators
{
    /// <summary>
    /// 单聊窗口：对方的资料和状态、窗口抖动、由单聊发起讨论组；收发消息、字体、表情、图片、截图、历史消息在 ChatMediatorBase
    /// </summary>
    public class WinTalkingMediator : ChatMediatorBase
    {
        private readonly Win_Talking _ui;

        /// <summary>
        /// 对方的用户编号
        /// </summary>
        private readonly string _userNo;

        public WinTalkingMediator(Win_Talking ui, string key, string userNo)
            : base(key, ui, userNo)
        {
            _ui = ui;
            _userNo = userNo;
            _isGroupChat = false;
        }

        protected override ChatType GetCurChatType()
        {
            return ChatType.Single;
        }

        /// <summary>
        /// 单聊可以在线传文件
        /// </summary>
        protected override bool CheckIsFileTransfer()
        {
            return true;
        }

        /// <summary>
        /// 文件发送列表
        /// </summary>
        private FileSendViewModel _fileSendViewModel;

        /// <summary>
        /// 在线传文件：发送列表和发送文件按钮
        /// </summary>
        protected override void RegistFileTransfer()
        {
            base.RegistFileTransfer();
            _fileSendViewModel = new FileSendViewModel(this, _targetID, _isGroupChat);
            _ui.FileSendListView.ItemsSource = _fileSendViewModel.FileSendItems;
            _ui.BtnSendFile.Click += BtnSendFileOnClick;
            // 聊天记录里发送失败的文件点了重新发送（ChatProcess2.FileReSend）
            Messenger.Default.Register<FileReSendMessageParam>(this, MessengerTokenEnum.FileReSendMsg, ReSendFile);
        }

        /// <summary>
        /// 选择文件发送：对方在线时大文件在线发送，其余离线发送
        /// </summary>
        private void BtnSendFileOnClick(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog { Title = "请选择要发送的文件", Multiselect = true };
            if (dialog.ShowDialog() == true)
            {
                SendFiles(dialog.FileNames);
            }
        }

        /// <summary>
        /// 重新发送本会话的文件（消息来自后台线程）：按路径重新上传，或再发记录里的文件消息
        /// </summary>
        private void ReSendFile(FileReSendMessageParam param)
        {
            if (param.TargetId != _targetID)
            {
                return;
            }
            if (!param.IsNeedSendFile)
            {
                _ui.Dispatcher.Invoke(new Action(() => SendMessage(false, CopyDataHelper.GetFileDecode(param.Filevo))));
                return;
            }
            _ui.Dispatcher.Invoke(new Action(() => SendFiles(new[] { param.FilePath })));
        }

        private void SendFiles(string[] files)
        {
            if (!CheckIsSendFile(files))
            {
                return;
            }
            bool isOnline = UserStatusProxy.Instance.GetUserStatus(_userNo).UserState != WelriLix.PlainObject.Enum.UserState.Offline;
            if (_fileSendViewModel.SendFile(new List<string>(files), isOnline))
            {
                _ui.SendFileDockPanel.Visibility = Visibility.Visible;
            }
        }

        public override List<string> LstNotification()
        {
            List<string> lst = base.LstNotification();
            lst.Add(NotificationName._userStatusChange);
            lst.Add(NotificationName.UserHeaderChanged);
            lst.Add(LocalCmdType.CHANGE_CHAT_WINDOW_SISE);
            return lst;
        }

        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);
            switch (action.GetNotificationType())
            {
                case NotificationName._userStatusChange:
                case NotificationName.UserHeaderChanged:
                    ShowUserInfo();
                    break;
                case LocalCmdType.CHANGE_CHAT_WINDOW_SISE:
                    // 文件都发送完了：收起发送列表
                    var args = action.GetBody() as ChangeChatWindowSizeArgs;
                    if (args != null && args.targetId == _targetID && args.pageState == PageState.隐藏文件发送列表)
                    {
                        _ui.SendFileDockPanel.Visibility = Visibility.Collapsed;
                    }
                    break;
            }
        }

        protected override void InitUI()
        {
            base.InitUI();
            ShowUserInfo();
            _ui.ImgShakeWindow.Click += ImgShakeWindowOnClick;
            _ui.BtnAddDiscussUser.Click += BtnAddDiscussUserOnClick;
            _ui.HistoryTableControl.SelectionChanged += HistoryTableOnSelectionChanged;
        }

        public override void Dispose()
        {
            _ui.ImgShakeWindow.Click -= ImgShakeWindowOnClick;
            _ui.BtnAddDiscussUser.Click -= BtnAddDiscussUserOnClick;
            _ui.HistoryTableControl.SelectionChanged -= HistoryTableOnSelectionChanged;
            if (_fileSendViewModel != null)
            {
                _ui.BtnSendFile.Click -= BtnSendFileOnClick;
                _fileSendViewModel.Cleanup();
            }
            base.Dispose();
        }

        /// <summary>
        /// 显示对方的资料、头像和状态
        /// </summary>
        private void ShowUserInfo()
        {
            User user = UserProxy.Instance.GetUserBy(_userNo);
            if (user == null)
            {
                return;
            }
            var status = UserStatusProxy.Instance.GetUserStatus(_userNo);
            _ui.Dispatcher.BeginInvoke(new Action(() =>
            {
                _ui.Title = user.UserName;
                _ui.lbUserHeader.Content = user.UserName;
                _ui.lblUserHint.Text = user.Sigature;
                _ui.lbName.Text = user.UserName;
                _ui.lbPost.Content = user.Post;
                _ui.lbtelehone.Text = user.Telephone;
                _ui.lbemail.Text = user.Email;
                _ui.lbName2.Text = user.UserName;
                _ui.lbPost2.Content = user.Post;
                _ui.lbtelehone2.Content = user.Telephone;
                _ui.lbemail2.Content = user.Email;
                var frame = UserIconProxy.Instance.GetUserFrame(_userNo, status.UserState, WelriLix.PlainObject.Enum.ImageSize.Size40, status.IsPhone);
                _ui.imgFriendHeader.Source = frame;
                _ui.imgLargeHeader.Source = UserIconProxy.Instance.GetUserFrame(_userNo, status.UserState, WelriLix.PlainObject.Enum.ImageSize.Size126, status.IsPhone);
            }));
        }

        /// <summary>
        /// 切到消息记录页时显示最新一页历史消息
        /// </summary>
        private void HistoryTableOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == _ui.HistoryTableControl && _ui.HistoryTableControl.SelectedItem == _ui.tbItem_History && HistoryMediator != null)
            {
                HistoryMediator.GetLastPageData();
            }
        }

        /// <summary>
        /// 发送窗口抖动
        /// </summary>
        private void ImgShakeWindowOnClick(object sender, RoutedEventArgs e)
        {
            SendMessage(CopyDataHelper.GetShakeDecode());
        }

        /// <summary>
        /// 和对方发起讨论组
        /// </summary>
        private void BtnAddDiscussUserOnClick(object sender, RoutedEventArgs e)
        {
            if (!CreateDiscussHelper.CanCreateDiscuss())
            {
                ShowDialog(CreateDiscussHelper.NotCreateDiscussHint, "提示");
                return;
            }
            var view = new UserSelectView()
            {
                DataContext = new UserSelectViewModel(UserSelectType.DiscussCreate, new List<string> { _userNo }, null,
                    new List<string>(), null),
                ShowActivated = true
            };
            view.Show();
        }
    }
}
