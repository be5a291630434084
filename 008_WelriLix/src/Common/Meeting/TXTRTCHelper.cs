using System;
using ManageLiteAV;

namespace WelriLix.Common.Common.Meeting
{
    /// <summary>
    /// 视频会议共用的 TRTC 实例
    /// </summary>
    public static class TXTRTCHelper
    {
        /// <summary>
        /// The shared cloud instance; the video meeting and the device check set it, and it stays
        /// null until one of them has run.
        /// </summary>
        public static ITRTCCloud mTRTCCloud;

        /// <summary>
        /// The bounds of the screen that holds the window (the primary screen for a window not
        /// shown yet), in pixels.
        /// </summary>
        public static System.Windows.Rect GetPrimaryScreenBounds(IntPtr hwnd)
        {
            var bounds = System.Windows.Forms.Screen.FromHandle(hwnd).Bounds;
            return new System.Windows.Rect(bounds.X, bounds.Y, bounds.Width, bounds.Height);
        }

        /// <summary>
        /// Leaves the room and releases the shared instance.
        /// </summary>
        public static void Disposed()
        {
            if (mTRTCCloud == null)
            {
                return;
            }
            try
            {
                mTRTCCloud.exitRoom();
                mTRTCCloud.stopLocalPreview();
                mTRTCCloud.setLogCallback(null);
                ITRTCCloud.destroyTRTCShareInstance();
            }
            catch (Exception ex)
            {
                LogHelper.SaveLogInfo(typeof(TXTRTCHelper), "释放视频会议资源出错：" + ex, LogHelper.LogLevel.Warn);
            }
            finally
            {
                mTRTCCloud = null;
            }
        }
    }
}
