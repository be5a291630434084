/*
 * Code-behind for a user control whose content is defined entirely in its markup. The constructor
 * only builds that markup from XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.PlainObject.Enum;
using WelriLix.Services;
using WelriLix.PlainObject;
using System.Windows.Markup;
using CommonServiceLocator;
using System.Drawing.Imaging;

namespace WelriLix
{
    /// <summary>
    /// LiveFacilitycContainer.xaml 的交互逻辑
    /// </summary>
    public partial class LiveFacilitycContainer : UserControl
    {
        public LiveFacilitycContainer()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
