/*
 * Window for a received notice; it loads its markup and registers as draggable, with close
 * handling.
 */
using System.Windows;

namespace WelriLix.Views
{
    /// <summary>
    /// NoticeReceiveView.xaml 的交互逻辑：查看收到的广播
    /// </summary>
    public partial class NoticeReceiveView : Window
    {
        public NoticeReceiveView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
        }
    }
}
