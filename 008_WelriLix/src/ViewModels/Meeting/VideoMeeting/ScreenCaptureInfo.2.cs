/*
 * Plain holder for one screen capture source: its index, name and TRTC source info.
 */
using ManageLiteAV;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    public class ScreenCaptureInfo
    {
        public int index { get; set; }

        public string Name { get; set; }

        public TRTCScreenCaptureSourceInfo SourseInfo { get; set; }
    }
}
