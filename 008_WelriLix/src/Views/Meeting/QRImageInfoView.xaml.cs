/*
 * Only loads its markup; unlike most windows here, it is not registered with CommonWindowBase.
 */
using System.Windows;

namespace WelriLix.Views.Meeting
{
    /// <summary>
    /// 会议签到二维码的大图
    /// </summary>
    public partial class QRImageInfoView : Window
    {
        public QRImageInfoView()
        {
            InitializeComponent();
        }
    }
}
