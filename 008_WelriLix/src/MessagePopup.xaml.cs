/*
 * Message-box-style window: the constructor fills caption and text, chooses which buttons show and
 * marks error images. ShowDialog shows it topmost and modal, then returns the MessageBoxResult
 * that the OK, Cancel or close handlers stored before closing. DialogResult and ShowDialog hide
 * Window's members with MessageBoxResult versions, so callers get OK, Cancel or None instead of a
 * bool?. The "do not remind" checkbox appears only after ShowNotHintBox and is read back through
 * IsShowBox.
 */
namespace WelriLix
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// MessagePopup.xaml 的交互逻辑
    /// </summary>
    public partial class MessagePopup : Window
    {
        public MessagePopup()
        {
            this.InitializeComponent();
        }

        public MessagePopup(string text, string caption, MessageBoxButton buttons = MessageBoxButton.OKCancel, MessageBoxImage image = MessageBoxImage.Asterisk)
            : this()
        {
            // 默认不显示“不再提醒”
            chbMessage.Visibility = Visibility.Hidden;

            this.lbnaturalName.Content = caption;
            this.contentMessage.Text = text;
            this.Title = caption;

            // Only OKCancel and OK change button visibility; any other MessageBoxButton value
            // leaves both buttons as the markup defines them.
            if (buttons == MessageBoxButton.OKCancel)
            {
                this.CancelButton.Visibility = System.Windows.Visibility.Visible; 
                this.OkButton.Visibility = System.Windows.Visibility.Visible;
            }

            if (buttons == MessageBoxButton.OK)
            {
                this.OkButton.Visibility = System.Windows.Visibility.Visible;
                this.CancelButton.Visibility = System.Windows.Visibility.Collapsed;
            }

            // Only Hand marks the image as an error; every other image value leaves Tag untouched.
            if (image == MessageBoxImage.Hand)
            {
                this.tipsImage.Tag = "Error";
            }

            ////默认结果为空
            this.DialogResult = System.Windows.MessageBoxResult.None;
        }

        // 可用此方法来设置按钮上的文字
        public void SetButtonContent(string button1Content, string button2Content = null)
        {
            // Null or empty arguments keep the current caption, so passing one string relabels
            // only the OK button.
            if (!string.IsNullOrEmpty(button1Content))
            {
                this.OkButton.Content = button1Content;
            }

            if (!string.IsNullOrEmpty(button2Content))
            {
                this.CancelButton.Content = button2Content;
            }
        }

        /// <summary>
        /// Hides Window.DialogResult, so the constructor can set it before the window is shown,
        /// which the bool? base property would reject.
        /// </summary>
        public new MessageBoxResult DialogResult { get; set; }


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
            this.Topmost = true;
            // Blocks until a handler below closes the window; the base bool? result is ignored in
            // favor of the value they stored.
            base.ShowDialog();
            return this.DialogResult;
        }

        public void ShowNotHintBox()
        {
            this.chbMessage.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 是否选择了不再提示
        /// 选择了则返回false,未选择则返回true
        /// </summary>
        public bool IsShowBox
        {
            get
            {
                // With the checkbox hidden the user had no choice, so the box keeps being shown; a
                // null IsChecked also counts as not ticked.
                if (this.chbMessage.Visibility == Visibility.Visible)
                {
                    return this.chbMessage.IsChecked != true;
                }

                return true;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, hence the guard.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void WMbtClose_OnClick(object sender, RoutedEventArgs e)
        {
            ////关闭消息提示窗口
            this.DialogResult = MessageBoxResult.None;
            // Closing from the title-bar button reports None, matching the constructor default, so
            // callers can tell it apart from Cancel.
            this.Close();
        }
    }
}
