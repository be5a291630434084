using System.Windows;
using WelriLix.facd;
using WelriLix.mediators;

namespace WelriLix
{
    public partial class MainWindow1
    {
        partial void ReleaseVideoMeeting()
        {
            WelriLix.Common.Login.CommonDataHelper.MainForcedExit = true;
            if (WelriLix.Common.Common.Meeting.TXTRTCHelper.mTRTCCloud != null)
            {
                WelriLix.Common.Common.Meeting.TXTRTCHelper.Disposed();
            }
            Application.Current.Shutdown();
        }
    }
}
