/*
 * Meeting sign-in details window; it only loads its markup and registers as draggable, with close
 * handling.
 */
using System.Windows;

namespace WelriLix.Views.Meeting
{
    /// <summary>
    /// 会议签到详情
    /// </summary>
    public partial class MeetingSignDetailView : Window
    {
        public MeetingSignDetailView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
        }
    }
}
