using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using WelriLix.ViewModels.ChatHistory;

namespace WelriLix.Views.ChatHistory
{
    /// <summary>
    /// WorkVideosControl.xaml 的交互逻辑
    /// </summary>
    public partial class WorkVideosControl : UserControl
    {
        public WorkVideosControl()
        {
            InitializeComponent();
        }

        private void SmsListView_OnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (DataContext == null)
            {
                return;
            }

            // Reaches the inner ScrollViewer through the automation scroll pattern.
            var viewer = (new ListViewAutomationPeer(meetingListView).GetPattern(PatternInterface.Scroll) as ScrollViewerAutomationPeer).Owner as ScrollViewer;
            // Loads more only at the bottom and once the list has been scrolled, so a short or freshly
            // loaded list never triggers it.
            if (viewer.VerticalOffset == viewer.ScrollableHeight && viewer.VerticalOffset > 0)
            {
                (DataContext as WorkVideosModel).ScrollChanged(true);
            }
        }
    }
}
