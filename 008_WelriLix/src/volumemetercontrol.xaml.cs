/*
 * Sets up a volume meter control whose progress bar is defined in markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;

namespace WelriLix
{
    /// <summary>
    /// volumemetercontrol.xaml 的交互逻辑
    /// </summary>
    public partial class VolumeMeterControl : UserControl
    {
      
        public VolumeMeterControl()
        {
            InitializeComponent();
            // Set after InitializeComponent, so this value replaces any Maximum given in the
            // markup.
            this.progressBar1.Maximum = 120;
 
        }
     
    }
}
