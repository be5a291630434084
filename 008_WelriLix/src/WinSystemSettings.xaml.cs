/*
 * Code-behind for the system settings window; it loads the XAML and keeps the idle-time options
 * usable only while their controlling checkbox is ticked.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix
{
    /// <summary>
    /// WinSystemSettings.xaml 的交互逻辑
    /// </summary>
    public partial class WinSystemSettings : Window
    {
        #region Construction

        /// <summary>
        /// 构造--initial the class 
        /// </summary>
        public WinSystemSettings()
        {
            InitializeComponent();
        }

        #endregion

        #region Event

        /// <summary>
        /// 无操作后设置鼠标状态前提验证
        /// </summary>
        private void chkNoActionOfMouse_Checked(object sender, RoutedEventArgs e)
        {
            // Both combo boxes take the checkbox's current state, so ticking it enables the idle
            // status and idle time choices.
            this.cboNoActionCvrStatus.IsEnabled = this.chkNoActionOfMouse.IsChecked.Value;
            this.cboTimeOfNoAciton.IsEnabled = this.chkNoActionOfMouse.IsChecked.Value;
        }

        #endregion
    }
}
