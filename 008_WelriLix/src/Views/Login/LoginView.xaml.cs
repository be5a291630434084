/*
 * Login window that runs the view model's LoadedCommand on load and waits for a CloseLoginView
 * message on the Messenger. A true message marks the login as done and closes the window. On close
 * the window unsubscribes, cleans up the view model, and shuts the application down unless that
 * mark was set.
 */
using System;
using System.Windows;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.ViewModels.Login;

namespace WelriLix.Views.Login
{
    /// <summary>
    /// 登录窗口：加载后开始登录流程，登录成功后关闭
    /// </summary>
    public partial class LoginView : Window
    {
        /// <summary>
        /// Set when a login closes the window; closed without one, the application ends (it shuts down only explicitly).
        /// </summary>
        private bool _isLogin;

        public LoginView()
        {
            InitializeComponent();
            Loaded += (sender, e) => (DataContext as LoginViewModel)?.LoadedCommand.Execute(null);
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.CloseLoginView, CloseLoginView);
            Closed += (sender, e) =>
            {
                Messenger.Default.Unregister(this);
                (DataContext as LoginViewModel)?.Cleanup();
                if (!_isLogin)
                {
                    Application.Current.Shutdown();
                }
            };
        }

        private void CloseLoginView(bool close)
        {
            // A false message is ignored, leaving the window open.
            if (!close)
            {
                return;
            }
            _isLogin = true;
            // The close is queued on the window's Dispatcher, so it runs on the UI thread, and
            // _isLogin is already true when Closed fires.
            Dispatcher.BeginInvoke(new Action(Close));
        }
    }
}
