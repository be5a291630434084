/*
 * Full-screen video window that owns its own live player. StartPlayer renders the RTMPUrl stream
 * into the winfrom_palyer host, and the player is disposed when the window closes. RTMPUrl has to
 * be set before StartPlayer, which otherwise does nothing.
 */
using System;
using System.Windows;

namespace WelriLix.Views.Live
{
    /// <summary>
    /// 视频全屏窗口：播放控件把画面交给它，按任意键或双击退出
    /// </summary>
    public partial class VideoFullScreen : Window
    {
        private readonly ManageLiteAV.TXLivePlayer _player = new ManageLiteAV.TXLivePlayer();

        /// <summary>
        /// 全屏播放的拉流地址
        /// </summary>
        public Uri RTMPUrl { get; set; }

        public VideoFullScreen()
        {
            InitializeComponent();
            Closed += (sender, e) => _player.Dispose();
        }

        /// <summary>
        /// 在全屏窗口中播放 RTMPUrl
        /// </summary>
        public void StartPlayer()
        {
            if (RTMPUrl == null)
            {
                return;
            }
            _player.setRenderFrame(winfrom_palyer.Handle);
            _player.setRenderMode(ManageLiteAV.TXERenderMode.RENDER_MODE_ADJUST_RESOLUTION);
            // The Uri is turned back into a string and played as a live RTMP stream.
            _player.startPlay(RTMPUrl.ToString(), ManageLiteAV.TXEPlayType.PLAY_TYPE_LIVE_RTMP);
        }
    }
}
