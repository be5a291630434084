/*
 * Code-behind for the group file-sharing window, which loads its XAML layout and lets two buttons
 * show or hide a transfer-progress popup.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.Services;
using WelriLix.PlainObject;
using WelriLix.Ui.Controls.WPF.Controls;

namespace WelriLix
{
    /// <summary>
    /// WinGroupFileShare.xaml 的交互逻辑
    /// </summary>
    public partial class WinGroupFileShare : Window
    {
        public WinGroupFileShare()
        {
            InitializeComponent();
        }

        #region Event

        /// <summary>
        /// 打开传输进度
        /// </summary>
        private void BtnOpenProgress_OnClick(object sender, RoutedEventArgs e)
        {
            // Opening the popup reveals the progress panel; the matching hide handler sets the
            // same flag back to false.
            popProgress.IsOpen = true;
        }

        /// <summary>
        /// 隐藏传输进度
        /// </summary>
        private void BtnHideProgress_OnClick(object sender, RoutedEventArgs e)
        {
            popProgress.IsOpen = false;
        }

        #endregion

    }
}
