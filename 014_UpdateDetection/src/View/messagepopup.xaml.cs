/*
 * Modal message dialog that shows a title and text with OK or OK/Cancel buttons. Its own
 * ShowDialog returns a MessageBoxResult instead of Window's nullable bool, and the window can be
 * dragged with the left mouse button.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UpdateDetection.Common;

namespace UpdateDetection.View
{
    /// <summary>
    /// MessagePopup.xaml 的交互逻辑
    /// </summary>
    public partial class MessagePopup : Window    {
        /// <summary>
        /// 提示数据信息
        /// </summary>
        /// <param name="title">标题</param>
        /// <param name="caption">显示详细内容</param>
        public MessagePopup(string title, string caption, MessageBoxButton buttons = MessageBoxButton.OKCancel, MessageBoxImage image = MessageBoxImage.Asterisk): this()
        {
            this.lbnaturalName.Content = title;
            this.txtMessage.Text = caption;
            switch (buttons)
            {
                // Other button values, such as YesNo, leave the buttons as the XAML defines them.
                case MessageBoxButton.OK:
                    this.OkButton.Visibility = Visibility.Visible;
                    this.CancelButton.Visibility = Visibility.Collapsed;
                    this.OkButton.Content = "确定";
                    break;
                case MessageBoxButton.OKCancel:
                    this.CancelButton.Visibility = Visibility.Visible;
                    this.OkButton.Visibility = Visibility.Visible;
                    OkButton.Content = "确定";
                    CancelButton.Content = "取消";
                    break;
                default:
                    break;
            }
            // Cancel is the default, so closing the window by any path other than OK returns
            // Cancel.
            this.DialogResult = MessageBoxResult.Cancel;
        }
        public MessagePopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides Window.DialogResult, so these assignments never touch the base property.
        /// </summary>
        private new MessageBoxResult DialogResult
        {
            get;
            set;
        }

        private void Ok_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = MessageBoxResult.OK;
            this.Close();
        }

        private void Cancel_Button_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = MessageBoxResult.Cancel;
            this.Close();
        }

        public new MessageBoxResult ShowDialog()
        {
            // The base call blocks until the window closes, and then the stored result is
            // returned.
            base.ShowDialog();
            return this.DialogResult;
        }

        #region 事件方法

        private void Window_Closed(object sender, EventArgs e)
        {
        }
        private void WMbtClose_Click(object sender, RoutedEventArgs e)
        {            //退出系统
            this.Close();
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove is only valid while the left button is down.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
        #endregion
    }
}
