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
        /// Expanding the attendee list runs the model's UserExpandCommand (it loads the attendees once).
        /// </summary>
        public MeetingUserControl()
        {
            InitializeComponent();
            UserExpander.Expanded += (sender, e) => (DataContext as MeetingUserControlModel)?.UserExpandCommand.Execute(null);
        }

    }
}
