using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// 视频区的摄像头状态按钮
    /// </summary>
    public partial class VideoControl : UserControl
    {
        public VideoControl()
        {
            InitializeComponent();
        }
    }
}
