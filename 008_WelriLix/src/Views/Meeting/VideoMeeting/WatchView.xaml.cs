/*
 * Code-behind for a plain window whose close button closes it, while its other button handler does
 * nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Views.Meeting.VideoMeeting
{
    /// <summary>
    /// WatchView.xaml 的交互逻辑
    /// </summary>
    public partial class WatchView : Window
    {
        public WatchView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void Btn_WinCloseClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
