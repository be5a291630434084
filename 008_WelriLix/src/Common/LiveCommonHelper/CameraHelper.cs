using System.Drawing;
using System.Windows.Forms;
using WelriLix.PlainObject.MessageParam;

namespace WelriLix.Common.Common.LiveCommonHelper
{
    /// <summary>
    /// 直播摄像头：记录选中的摄像头、采集状态与画面大小
    /// </summary>
    public class CameraHelper
    {
        /// <summary>
        /// 最近一次打开的直播会议
        /// </summary>
        public static LiveMessageParam LiveVModel { get; set; }

        /// <summary>
        /// 选中的摄像头序号，-1 表示没有选中
        /// </summary>
        public int SeletecdVideoFacilityIndex { get; set; } = -1;

        /// <summary>
        /// 选中的摄像头名称
        /// </summary>
        public string SeletecdVideoFacilityName { get; set; }

        /// <summary>
        /// 采集的画面大小（推流与预览窗口用）
        /// </summary>
        public Size WinFrameSize { get; set; } = new Size(640, 480);

        /// <summary>
        /// 摄像头是否在采集（有画面）
        /// </summary>
        public bool AudioIswWork { get; set; }

        /// <summary>
        /// 共享屏幕时画面大小取主屏幕大小
        /// </summary>
        public void GetWindowsFrameSize()
        {
            var screen = Screen.PrimaryScreen;
            if (screen != null)
            {
                WinFrameSize = screen.Bounds.Size;
            }
        }

        /// <summary>
        /// 停止采集
        /// </summary>
        public void Stop()
        {
            AudioIswWork = false;
        }

        /// <summary>
        /// 关闭摄像头；isClearSelected 时同时清除选中的摄像头
        /// </summary>
        public void CloseDevice(bool isClearSelected = true)
        {
            Stop();
            if (isClearSelected)
            {
                SeletecdVideoFacilityIndex = -1;
            }
        }
    }
}
