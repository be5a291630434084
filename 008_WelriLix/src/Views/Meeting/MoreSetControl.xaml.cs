/*
 * Only loads the markup of the extra meeting settings panel.
 */
using System.Windows.Controls;

namespace WelriLix.Views.Meeting
{
    /// <summary>
    /// 安排会议的更多设置（提醒、签到、会议任务）
    /// </summary>
    public partial class MoreSetControl : UserControl
    {
        public MoreSetControl()
        {
            InitializeComponent();
        }
    }
}
