using WelriLix.ViewModels.Meeting.VideoMeeting;

namespace WelriLix.Views.Meeting.VideoMeeting
{
    /// <summary>
    /// The video meeting's model closes the screen-sharing bar through IScreenCaptureView.
    /// </summary>
    public partial class ScreenCaptureView : IScreenCaptureView
    {
    }
}
