/*
 * Code-behind for a test view that only builds its XAML on construction; OnViewClosed asks the
 * held user model to close its XMPP connection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using WelriLix.ViewModels.Meeting.MeetingUser;
using WelriLix.PlainObject.Common;

namespace WelriLix.Views.Meeting.MeetingUser
{
    /// <summary>
    /// MeetingUserTestView.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingUserTestView
    {
        private MeetingUserControlModel _userModel;
        public MeetingUserTestView(IGetId id)
        {
            InitializeComponent();
        }

        private void ButtonBase_OnClick(object sender, RoutedEventArgs e)
        {
        }

        private void OnViewClosed(object sender, EventArgs args)
        {
            _userModel.CloseXmpp();
        }
    }
}
