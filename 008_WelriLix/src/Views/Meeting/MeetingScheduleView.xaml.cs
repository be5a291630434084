/*
 * Code-behind for the meeting schedule window: it registers the window with CommonWindowBase and
 * starts the view model's loading once the window is shown.
 */
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Meeting;
using WelriLix.ViewModels.Meeting.MeetingSchedule;

namespace WelriLix.Views.Meeting
{
    /// <summary>
    /// MeetingScheduleView.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingScheduleView : Window
    {
        public MeetingScheduleView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
            // The DataContext is read when Loaded fires, so it must be set by then; otherwise
            // nothing runs.
            Loaded += (sender, e) => (DataContext as MeetingScheduleViewModel)?.LoadedCommand.Execute(null);
        }
    }
}
