/*
 * Runs the change-password popup. The update button checks the fields in order (old password
 * present, new password present, new at least six characters after trimming, confirmation equal,
 * old equal to the logged-in password) and stops at the first failure with a message. It then asks
 * UserProxy to change the password. On success the callback marks isEdit and closes the window,
 * and the Closed handler reports isEdit to EditPassword subscribers.
 */
using System;
using System.Windows;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.mediators;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.DataAccess.XMPP;

namespace WelriLix.mvc.mediators
{
    public class WinEditPasswordMediator : PopUpMangerMediator
    {
        private WinEditPassword window;

        /// <summary>
        /// Set to true only by a successful update reply; the Closed handler passes it on, so
        /// closing through Cancel reports false.
        /// </summary>
        private bool isEdit;

        public event EditPasswordHandel EditPassword;

        public WinEditPasswordMediator(WinEditPassword window)
            : base("WinEditPassword", window)
        {

            this.window = window;
        }

        protected override void RegistSubMediator()
        {
            base.RegistSubMediator();
        }

        protected override void InitUI()
        {
            base.InitUI();

            window.btnUpdatePassword.Click += BtnUpdatePasswordOnClick;
            window.btnCancel.Click += BtnCancelOnClick;
            window.Closed += WindowOnClosed;
        }

        /// <summary>
        /// The handler removes itself first, so subscribers are told at most once.
        /// </summary>
        private void WindowOnClosed(object sender, EventArgs eventArgs)
        {
            window.Closed -= WindowOnClosed;

            if (EditPassword != null)
            {
                var arg = new EditPasswordEventArgs();
                arg.IsEdit = isEdit;
                EditPassword.Invoke(this, arg);
            }
        }

        private void BtnCancelOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            window.Close();
        }

        private void BtnUpdatePasswordOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var password = string.Empty;
            var newPassword = string.Empty;
            var confimPassword = string.Empty;
            // Whitespace-only input counts as empty, so the box is cleared and focused again.
            if (string.IsNullOrWhiteSpace(window.txtPassword.Password))
            {
                ShowDialog("请输入原密码。", "提示");
                window.txtPassword.Clear();
                window.txtPassword.Focus();
                return;
            }
            if (string.IsNullOrWhiteSpace(window.txtNewPassword.Password))
            {
                ShowDialog("请输入新密码。", "提示");
                window.txtNewPassword.Clear();
                window.txtNewPassword.Focus();
                return;
            }
            newPassword = window.txtNewPassword.Password.Trim();
            confimPassword = window.txtConfimPassword.Password.Trim();

            // The length is checked after trimming; for example, " abcde " trims to five
            // characters and is rejected, while "abcdef" passes.
            if (newPassword.Length < 6)
            {
                ShowDialog("新密码长度不能少于6位。", "提示");
                window.txtNewPassword.SelectAll();
                window.txtNewPassword.Focus();
                return;
            }

            if (newPassword!=confimPassword)
            {
                ShowDialog("新密码和确认密码不一致。", "提示");
                window.txtNewPassword.SelectAll();
                window.txtNewPassword.Focus();
                return;
            }
            password = window.txtPassword.Password.Trim();

            // The old password is compared locally with the one stored for the logged-in user, so
            // a wrong value is rejected without any request.
            if (password != MyXmppObject.RegisterUser.PassWord)
            {
                ShowDialog("原始密码输入错误。", "提示");
                window.txtNewPassword.SelectAll();
                window.txtNewPassword.Focus();
                return;
            }

            UpdatePassword(password, newPassword);
        }

        /// <summary>
        /// Only the new password is sent; the old one is used by the local check alone.
        /// </summary>
        private void UpdatePassword(string password, string newPassword)
        {
            UserProxy.Instance.UpdatePassword(newPassword, UpdataPasswordCallBack);
        }

        private void UpdataPasswordCallBack(XmppIqReturnEventArgs arg)
        {
            try
            {
                // The success path uses the Invoke variants both to show the message and to close
                // the window.
                if (arg.Status == IqReceiveStatus.Success)
                {
                    ShowDialogInvoke("修改密码成功。", "提示");
                    isEdit = true;
                    DispatcherHelper.Invoke(() => window.Close());
                }
                else
                {
                    ShowDialog("修改密码失败。", "提示");
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Releases the popup manager's "WinEditPassword" entry along with the button handlers.
        /// </summary>
        public override void Dispose()
        {
            window.btnUpdatePassword.Click -= BtnUpdatePasswordOnClick;
            window.btnCancel.Click -= BtnCancelOnClick;

            (_facde.GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy).Dispose("WinEditPassword");

            base.Dispose();
        }

        // EditPassword 事件携带的数据
        public delegate void EditPasswordHandel(object sender, EditPasswordEventArgs e);

        /// <summary>
        /// IsEdit is true only when the password was changed before the window closed.
        /// </summary>
        public class EditPasswordEventArgs : EventArgs
        {
            public bool IsEdit;
        }
    }
}
