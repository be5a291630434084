using System;
using System.Collections.Generic;
using System.Windows;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.mvc.proxys;
using WelriLix.PlainObject.Enum;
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
        /// 单聊：对方在线时可以在线传文件
        /// </summary>
        protected override bool CheckIsFileTransfer()
        {
            return UserStatusProxy.Instance.GetUserStatus(_userNo).UserState != WelriLix.PlainObject.Enum.UserState.Offline;
        }

        public override List<string> LstNotification()
        {
            List<string> lst = base.LstNotification();
            lst.Add(NotificationName._userStatusChange);
            lst.Add(NotificationName.UserHeaderChanged);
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
            }
        }

        protected override void InitUI()
        {
            base.InitUI();
            ShowUserInfo();
            _ui.ImgShakeWindow.Click += ImgShakeWindowOnClick;
            _ui.BtnAddDiscussUser.Click += BtnAddDiscussUserOnClick;
        }

        public override void Dispose()
        {
            _ui.ImgShakeWindow.Click -= ImgShakeWindowOnClick;
            _ui.BtnAddDiscussUser.Click -= BtnAddDiscussUserOnClick;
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
