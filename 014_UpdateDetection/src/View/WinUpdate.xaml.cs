/*
 * Shows the update check in one window and reports the user's decision back through Helper.
 * UpdateDetectionHelper drives it through IWinUpdate: ShowWindow with null while checking, then
 * ShowWindow with a result, or ShowNoRefresh or ShowMessage. The Update button starts the updater
 * through Helper.StartUpdateExe. Closing the window reports whether to exit or continue, and
 * Complete lets at most one status reach Helper.OnUpdateDetectionCompleted. Helper must be set
 * before ShowWindow, which reads it.
 */
using System;
using System.Windows;
using System.Windows.Input;
using UpdateDetection.Common;
using UpdateDetection.Enum;
using UpdateDetection.Model;

namespace UpdateDetection.View
{
    /// <summary>
    /// WinUpdate.xaml 的交互逻辑：检测中、已是最新、出错提示，以及有新版本时的更新确认
    /// </summary>
    public partial class WinUpdate : Window, IWinUpdate
    {
        /// <summary>
        /// Holds the offered version. It is null while checking or when no update exists, and it
        /// decides whether closing reports a status.
        /// </summary>
        private JsonUpdateResult _result;

        /// <summary>
        /// 显示的是出错提示（启动更新程序失败时也会显示）
        /// </summary>
        private bool _isMessage;

        /// <summary>
        /// 已通知检测结果，关闭窗口时不再通知
        /// </summary>
        private bool _isCompleted;

        public WinUpdate()
        {
            InitializeComponent();
        }

        public UpdateDetectionHelper Helper { get; set; }

        /// <summary>
        /// 显示窗口：result 为空时显示检测中，否则显示新版本信息
        /// </summary>
        void IWinUpdate.ShowWindow(JsonUpdateResult result)
        {
            // This method touches controls directly, unlike the two dispatched methods below, so
            // it must run on the UI thread.
            _result = result;
            _isMessage = false;
            txtVersion.Text = "当前版本：" + Helper.ProduceVersion;
            if (result == null)
            {
                txtMessage.Text = "正在检测更新，请稍候……";
                txtChangeNote.Text = string.Empty;
                BtnUpdate.Visibility = Visibility.Collapsed;
            }
            else
            {
                txtMessage.Text = "发现新版本：" + result.NewesProVersionCode.GetShowVersion() + (result.IsMustUpdate ? "（必须更新）" : string.Empty);
                txtChangeNote.Text = result.ChangeNote ?? string.Empty;
                BtnUpdate.Visibility = Visibility.Visible;
            }
            if (!IsVisible)
            {
                Show();
            }
            Activate();
        }

        /// <summary>
        /// 已是最新版本
        /// </summary>
        public void ShowNoRefresh()
        {
            // The changes go through the Dispatcher so the checking thread can call this.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                _result = null;
                txtMessage.Text = "当前已是最新版本。";
                txtChangeNote.Text = string.Empty;
                BtnUpdate.Visibility = Visibility.Collapsed;
                BtnCancel.Content = "关闭";
            }));
        }

        /// <summary>
        /// 显示提示信息
        /// </summary>
        public void ShowMessage(string message, string caption)
        {
            // The flag is set before dispatching, so BtnUpdate_Click sees it as soon as
            // StartUpdateExe returns, even though the text changes later.
            _isMessage = true;
            Dispatcher.BeginInvoke(new Action(() =>
            {
                lbTitle.Content = caption;
                txtMessage.Text = message;
                txtChangeNote.Text = string.Empty;
                BtnUpdate.Visibility = Visibility.Collapsed;
                BtnCancel.Content = "关闭";
            }));
        }

        private void BtnUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (_result == null)
            {
                return;
            }
            // If UploadingFunc gives Key false, the update is refused and Value is shown; _result
            // stays set, so closing still reports a status.
            if (Helper.UploadingFunc != null)
            {
                var uploading = Helper.UploadingFunc();
                if (!uploading.Key)
                {
                    ShowMessage(uploading.Value, "提示");
                    return;
                }
            }
            // Cleared and then checked after StartUpdateExe: a ShowMessage during that call keeps
            // the window open.
            _isMessage = false;
            Helper.StartUpdateExe(_result);
            if (!_isMessage)
            {
                //更新程序已启动，退出自身
                Complete(UpdateStatus.CancelUpdateExit);
                Close();
            }
        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            //有新版本但未更新：必须更新时退出，否则继续使用
            if (_result != null)
            {
                Complete(_result.IsMustUpdate ? UpdateStatus.CancelUpdateExit : UpdateStatus.CancelUpdateLogin);
            }
        }

        private void Complete(UpdateStatus status)
        {
            if (_isCompleted)
            {
                return;
            }
            // The flag is set before notifying, so the Close after a successful start does not
            // make Window_Closed report a second status.
            _isCompleted = true;
            Helper.OnUpdateDetectionCompleted(status);
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the borderless window be dragged by the pressed element.
            if (e.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }
    }
}
