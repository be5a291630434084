/*
 * Handle holds a native window handle as IntPtr, which is IntPtr.Zero until one is set.
 */
using System;

namespace WelriLix.PlainObject.Meeting.VideoMeeting
{
    /// <summary>
    /// 视频画面的窗口句柄，及其画面用户的音量
    /// </summary>
    public class ViewHandleItem
    {
        public IntPtr Handle { get; set; }

        public int VoiceVolume { get; set; }

        public string UserName { get; set; }
    }
}
