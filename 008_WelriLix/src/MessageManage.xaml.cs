/*
 * Window code-behind for minimize and maximize buttons and a search popup that the search button
 * opens and closes. Its mouse-down handler toggles popOption while StaysOpen is held true, and its
 * later Click handler sets StaysOpen back to false.
 */
namespace WelriLix
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Animation;
    using WelriLix.Common;

    /// <summary>
    /// MessageManage.xaml 的交互逻辑
    /// </summary>
    public partial class MessageManage : Window
    {
        /// <summary>
        /// 是否点击搜索按钮
        /// </summary>
        private bool isSearch = false;

        public MessageManage()
        {
            this.InitializeComponent();

            this.LocationChanged += new EventHandler(MessageManage_LocationChanged);
        }

        private void MessageManage_LocationChanged(object sender, EventArgs e)
        {
        }

        private void WMbtMax_Click(object sender, RoutedEventArgs e)
        {
            // A minimized window is not Maximized either, so pressing this from Minimized goes
            // straight to Maximized, not Normal.
            if (this.WindowState != System.Windows.WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
        }

        private void WMbtMin_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
        }

        private void btnExitSearch_Click(object sender, RoutedEventArgs e)
        {
            ////退出搜索对象列表
            this.popOption.IsOpen = false;
        }

        private void btnSearch_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Holding StaysOpen true during the press keeps the popup's outside-click dismissal
            // from acting on it, so the toggle below alone sets the new state.
            this.popOption.StaysOpen = true;
            // Records the state before the toggle: an open popup closes, a closed one opens.
            this.isSearch = this.popOption.IsOpen;
            this.popOption.IsOpen = !this.isSearch;
        }

        private void btnSearch_Click(object sender, RoutedEventArgs e)
        {
            // Click fires after mouse-down, so outside clicks start closing the popup again only
            // once the toggle is applied.
            this.popOption.StaysOpen = false;
        }
    }
}
