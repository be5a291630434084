/*
 * Meeting details window; it only loads its markup and registers as draggable, with close
 * handling.
 */
using System.Windows;

namespace WelriLix.Views.Meeting
{
    /// <summary>
    /// 会议详情
    /// </summary>
    public partial class MeetingDetailsView : Window
    {
        public MeetingDetailsView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
        }
    }
}
