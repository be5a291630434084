using System.Drawing;
using Drareren.Video.Filters;

namespace WelriLix.Services.FFmpegOutput
{
    /// <summary>
    /// 推流的设备与地址设置
    /// </summary>
    public class VideoConfig
    {
        /// <summary>
        /// 推流窗口名称
        /// </summary>
        public string WindowName { get; set; }

        /// <summary>
        /// 摄像头（DirectShow 设备）名称
        /// </summary>
        public string CameraName { get; set; }

        /// <summary>
        /// 摄像头画面大小
        /// </summary>
        public Size CameraRatio { get; set; }

        /// <summary>
        /// 录制桌面时缩放到的大小
        /// </summary>
        public ResizeFilter WindowsDesktopRatio { get; set; }

        /// <summary>
        /// 是否录制桌面（屏幕共享）
        /// </summary>
        public bool IsTranscribeDesktop { get; set; }

        /// <summary>
        /// 麦克风（DirectShow 设备）名称，空则不推声音
        /// </summary>
        public string MicrophoneName { get; set; }

        /// <summary>
        /// RTMP 推流地址
        /// </summary>
        public string RTMPPath { get; set; }
    }
}
