using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WelriLix.Views;
using WelriLix.Lang;

namespace WelriLix {
    /// <summary>
    /// 实现显示提示框
    /// </summary>
    public partial class TalroRex : Window {
        /// <summary>
        /// Set in the constructor and shown only once the window has loaded.
        /// </summary>
        private String MsgInfo;
        private String MsgTitle;
        //构造函数，
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="_MsgTitle">提示框标题</param>
        /// <param name="_MsgInfo">提示框消息内容</param>
        public TalroRex(String _MsgTitle, String _MsgInfo) {
            // Named elements exist only after this call, but the text is applied in Window_Loaded.
            InitializeComponent();
            MsgTitle = _MsgTitle;
            MsgInfo = _MsgInfo;
        }

        /// <summary>
        /// 初始化提示框，显示相关提示数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            // Trimmed so stray whitespace and line breaks do not shift the centred text.
            lberror.Text = MsgInfo.ToString().Trim();
            lbTitle.Content = MsgTitle.ToString().Trim();
        }

        /// <summary>
        /// 确定按钮事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btConfirm_Click(object sender, RoutedEventArgs e) {
            // Closing is the only action; the caller gets no result value.
            this.Close();
        }

        /// <summary>
        /// 移动底部，指定拖动对象这个窗体，显示窗体，可拖动
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
            // DragMove throws when the left mouse button is not pressed, as on a right-click; the
            // exception is swallowed so any click on the window is harmless.
            try {
                this.DragMove();
            }
            catch {
            }
        }
    }
}
