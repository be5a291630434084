using System.Drawing;
using System.Windows.Forms;

namespace WelriLix
{
    /// <summary>
    /// 推流用的画面窗口：显示摄像头画面，FFmpeg 按窗口标题采集它
    /// </summary>
    public class VideoForm : Form
    {
        /// <summary>
        /// 推流出错（关闭时由打开方清除）
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// 主持人
        /// </summary>
        public string PresenterId { get; set; }

        public VideoForm()
        {
            BackColor = Color.Black;
            BackgroundImageLayout = ImageLayout.Stretch;
            DoubleBuffered = true;
        }

        /// <summary>
        /// 新的一帧画面
        /// </summary>
        public void Vmodel_RTMPVideoChangeCommand(Image img)
        {
            if (IsDisposed)
            {
                return;
            }
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action(() => Vmodel_RTMPVideoChangeCommand(img)));
                return;
            }
            BackgroundImage = img;
            Invalidate();
        }
    }
}
