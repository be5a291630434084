using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.VideoMeeting
{
    public class VideoMeetingRunningModel : CommonModelBase
    {
        public virtual void OtherPlaceLoginCenter() { }
        public virtual void LoginCompleted() { }
    }
}
