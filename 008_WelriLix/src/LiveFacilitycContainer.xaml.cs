using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using ManageLiteAV.liteav;
using WelriLix.PlainObject.Enum;
using WelriLix.Services;
using WelriLix.Services.DataAccess;
using WelriLix.PlainObject;
using ManageLiteAV.liteav.rtmp;
using WelriLix.Utilitys;
using WelriLix.Services.Basic;
using WelriLix.x02_business_logic_layer.basic.directdataaccess;
using WelriLix.x01_data_access_layer.basic.sqlite;
using System.Windows.Markup;
using Microsoft.Practices.ServiceLocation;
using System.Drawing.Imaging;
using DCSoft.RTF;

namespace WelriLix
{
    /// <summary>
    /// LiveFacilitycContainer.xaml 的交互逻辑
    /// </summary>
    public partial class LiveFacilitycContainer : UserControl
    {
        /// <summary>
        /// Only loads the XAML layout: a grid with a 16 by 16 image pinned to its top-right corner.
        /// </summary>
        public LiveFacilitycContainer()
        {
            InitializeComponent();
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }
    }
}
