/*
 * Code-behind for a user control whose content comes from its markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// 有关会议体验上传控件
    /// </summary>
    public partial class MeetingDetailsUploadControl : UserControl
    {
        public MeetingDetailsUploadControl()
        {
            InitializeComponent();
        }

    }
}
