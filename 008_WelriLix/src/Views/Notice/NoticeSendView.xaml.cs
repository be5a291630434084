/*
 * Notice-sending window that creates its own NoticeSendViewModel and seeds it with the preselected
 * members. It answers the model's picker requests on the Messenger by showing a UserSelectView
 * modally over itself. The subscription is dropped when the window closes.
 */
using System.Collections.Generic;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.ViewModels;
using WelriLix.ViewModels.Notice;

namespace WelriLix.Views
{
    /// <summary>
    /// NoticeSendView.xaml 的交互逻辑：发送广播
    /// </summary>
    public partial class NoticeSendView : Window
    {
        /// <summary>
        /// 发送广播，members 为预选的接收人
        /// </summary>
        public NoticeSendView(List<string> members)
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
            var model = new NoticeSendViewModel();
            DataContext = model;
            model.SetNoticeUser(members);
            // The receiver picker of the notice opens over this window.
            Messenger.Default.Register<UserSelectViewModel>(this, MessengerTokenEnum.UserSelectView_LoadDate, selectModel =>
                new UserSelectView { DataContext = selectModel, Owner = this }.ShowDialog());
            // Unregistering on close stops later picker requests from opening dialogs owned by a
            // closed window.
            Closed += (sender, e) => Messenger.Default.Unregister(this);
        }
    }
}
