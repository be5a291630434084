/*
 * Opens a maximized modal window that shows the sign-in QR information of a clicked QR image.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelriLix.PlainObject.Meeting.MeetingInfo;

namespace WelriLix
{
    /// <summary>
    /// MeetingQRControl.xaml 的交互逻辑
    /// </summary>
    public partial class MeetingQRControl : UserControl
    {
        public MeetingQRControl()
        {
            InitializeComponent();
        }

        private void QRImageControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Acts only when the sender is a QRImageControl whose DataContext is a SigninQRInfo.
            // Any other click is ignored.
            var qrImageControl = sender as QRImageControl;
            if (qrImageControl != null)
            {
                var signInQRInfo = qrImageControl.DataContext as SigninQRInfo;
                if (signInQRInfo != null)
                {
                    var qrInfoWindow = new Views.Meeting.QRImageInfoView
                    {
                        WindowState = WindowState.Maximized,
                        WindowStartupLocation = WindowStartupLocation.CenterScreen,
                        DataContext = signInQRInfo
                    };
                    // ShowDialog blocks this handler until the window closes.
                    qrInfoWindow.ShowDialog();
                }
            }

        }
    }
}
