using System.Windows;

namespace WelriLix.Views.Live
{
    /// <summary>
    /// 视频全屏窗口：播放控件把画面交给它，按任意键或双击退出
    /// </summary>
    public partial class VideoFullScreen : Window
    {
        public VideoFullScreen()
        {
            InitializeComponent();
        }
    }
}
