/*
 * Code-behind for the personal meetings window: it registers the window, runs the view model's
 * load command on Loaded, and forwards selection changes of tb to the view model as a tab change.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.PlainObject.Meeting;
using WelriLix.ViewModels.Meeting;
using WelriLix.ViewModels.Meeting.MeetingSchedule;
using WelriLix.ViewModels.Meeting.SelfMeeting;
namespace WelriLix.Views.Meeting
{
    /// <summary>
    /// SelfMeetingView.xaml 的交互逻辑
    /// </summary>
    public partial class SelfMeetingView : Window
    {
        public SelfMeetingView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
            Loaded += (sender, e) => (DataContext as SelfMeetingViewModel)?.LoadedCommand.Execute(null);
            tb.SelectionChanged += (sender, e) =>
            {
                // SelectionChanged is a routed event that can bubble up from nested selectors, so
                // the Source check forwards only changes raised by tb itself, passing its
                // SelectedIndex.
                if (e.Source == tb) (DataContext as SelfMeetingViewModel)?.TabChangedCommand.Execute(tb.SelectedIndex);
            };
        }
    }
}
