/*
 * Opens the popupTest popup when the mouse enters the hovered element and closes it when the mouse
 * leaves. The two handlers only set IsOpen, so the popup stays visible exactly as long as the
 * pointer remains over that element.
 */
using System.Windows.Controls;
using System.Windows.Input;
using WelriLix.Common;
using WelriLix.ViewModels.Meeting;
using WelriLix.ViewModels.Meeting.VideoMeeting;

namespace WelriLix
{
    /// <summary>
    /// StartVideoBaseControl.xaml 的交互逻辑
    /// </summary>
    public partial class StartVideoBaseControl : UserControl
    {
        public StartVideoBaseControl()
        {
            InitializeComponent();
        }


        private void ContentElement_OnMouseEnter(object sender, MouseEventArgs e)
        {
            popupTest.IsOpen = true;
        }

        private void ContentElement_OnMouseLeave(object sender, MouseEventArgs e)
        {
            popupTest.IsOpen = false;
        }
    }
}
