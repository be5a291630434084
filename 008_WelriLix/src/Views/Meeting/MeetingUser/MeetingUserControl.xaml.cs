using System.Windows;
using System.Windows.Controls;
using WelriLix.ViewModels.Meeting.MeetingUser;

namespace WelriLix.Views.Meeting.MeetingUser
{
    /// <summary>
    /// MeetingUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingUserControl : UserControl
    {
        /// <summary>
        /// The code-behind only builds the content defined in XAML.
        /// </summary>
        public MeetingUserControl()
        {
            InitializeComponent();
        }

    }
}
