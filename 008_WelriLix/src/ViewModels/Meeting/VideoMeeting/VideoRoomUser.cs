/*
 * Defines two plain property bags that the meeting model fills: one describes a user's on-screen
 * tile, and the other describes the size of one user stream inside the mixed video.
 */
using ManageLiteAV;
using WelriLix.PlainObject.Meeting.VideoMeeting;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    /// <summary>
    /// 视频会议中占一个画面的用户（屏幕分享的画面以 "用户(屏幕广播)" 为 userId）
    /// </summary>
    public class VideoRoomUser
    {
        public string userId { get; set; }

        /// <summary>
        /// For the local camera tile this is the same object as MCameraLocalVideo.
        /// </summary>
        public ViewHandleItem ViewHandle { get; set; }

        /// <summary>
        /// 只有声音（没有视频）
        /// </summary>
        public bool IsPureAudio { get; set; }

        /// <summary>
        /// 画面上显示用户信息
        /// </summary>
        public bool IsShowInfo { get; set; }
    }

    /// <summary>
    /// 混流中一路视频的画面尺寸
    /// </summary>
    public class UserVideoMeta
    {
        public string userId { get; set; }

        /// <summary>
        /// Together with userId this identifies an entry; RemoveVideoMeta matches on both.
        /// </summary>
        public TRTCVideoStreamType streamType { get; set; }

        public int width { get; set; }

        public int height { get; set; }
    }
}
