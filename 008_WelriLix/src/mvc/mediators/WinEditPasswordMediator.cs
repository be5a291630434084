/*
 * Drives the password-change dialog. Input is checked locally, including the old password against
 * the one held by MyXmppObject.RegisterUser, and then the new password is sent through
 * UserProxy.UpdatePassword. On success the callback sets isEdit and closes the window on the
 * dispatcher. Closing, whether after success or cancel, raises EditPassword once with that flag.
 */
using System;
using System.Windows;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.DataAccess.XMPP;
using WelriLix.mediators;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;

namespace WelriLix.mvc.mediators
{
    public class WinEditPasswordMediator : PopUpMangerMediator
    {
        public event EditPasswordHandel EditPassword;

        private WinEditPassword window;
        /// <summary>
        /// Stays false unless the server reports success; WindowOnClosed reads it when the window
        /// closes.
        /// </summary>
        private bool isEdit;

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
        /// Detaches itself so the event is raised only once. It fires on cancel too, with IsEdit
        /// false.
        /// </summary>
        private void WindowOnClosed(object sender, EventArgs eventArgs)
        {
            window.Closed -= WindowOnClosed;
            if (EditPassword != null)
            {
                EditPasswordEventArgs eventArg = new EditPasswordEventArgs();
                eventArg.IsEdit = isEdit;
                EditPassword(this, eventArg);
            }
        }

        private void BtnCancelOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            window.Close();
        }

        /// <summary>
        /// Checks run in order: old password not blank, new password not blank, new password of at
        /// least 6 characters after trimming, new password equal to the confirmation, old password
        /// correct. For example, a new password of "abc12" is rejected at the length check.
        /// </summary>
        private void BtnUpdatePasswordOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            string Password = string.Empty;
            string NewPassword = string.Empty;
            string ConfimPassword = string.Empty;
            if (string.IsNullOrWhiteSpace(window.txtPassword.Password))
            {
                ShowDialog("请输入原密码。", "提示"); window.txtPassword.Clear(); window.txtPassword.Focus(); return;
            }
            if (string.IsNullOrWhiteSpace(window.txtNewPassword.Password))
            {
                ShowDialog("请输入新密码。", "提示"); window.txtNewPassword.Clear(); window.txtNewPassword.Focus(); return;
            }
            NewPassword = window.txtNewPassword.Password.Trim();
            ConfimPassword = window.txtConfimPassword.Password.Trim();
            if (NewPassword.Length < 6)
            {
                ShowDialog("新密码长度不能少于6位。", "提示"); window.txtNewPassword.SelectAll(); window.txtNewPassword.Focus(); return;
            }
            if (NewPassword != ConfimPassword)
            {
                ShowDialog("新密码和确认密码不一致。", "提示"); window.txtNewPassword.SelectAll(); window.txtNewPassword.Focus(); return;
            }
            Password = window.txtPassword.Password.Trim();
            // The old password is compared locally with the stored one; no request is made unless
            // it matches.
            if (Password != MyXmppObject.RegisterUser.PassWord)
            {
                ShowDialog("原始密码输入错误。", "提示"); window.txtNewPassword.SelectAll(); window.txtNewPassword.Focus(); return;
            }
            UpdatePassword(Password, NewPassword);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        private void UpdatePassword(string password, string newPassword)
        {

            // The request carries only the new password; the result arrives in
            // UpdataPasswordCallBack.
            UserProxy.Instance.UpdatePassword(newPassword, UpdataPasswordCallBack);
        }

        private void UpdataPasswordCallBack(XmppIqReturnEventArgs arg)
        {
            try
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    ShowDialogInvoke("修改密码成功。", "提示");
                    // isEdit is set before the close is dispatched so WindowOnClosed reports the
                    // change.
                    isEdit = true;
                    // WPF windows must be closed on their own thread, so the close goes through
                    // DispatcherHelper.Invoke.
                    DispatcherHelper.Invoke(() =>
                    {
                        window.Close();
                    });
                }
                else
                {
                    ShowDialog("修改密码失败。", "提示");
                }
            }
            catch
            {
            }
        }

        public override void Dispose()
        {
            // The Closed handler is not removed here because WindowOnClosed already detaches
            // itself.
            window.btnUpdatePassword.Click -= BtnUpdatePasswordOnClick;
            window.btnCancel.Click -= BtnCancelOnClick;
            ((PopWindowMangerProxy)_facde.GetProxy(ProxyName.PopWindowMangerProxy)).Dispose("WinEditPassword");
            base.Dispose();
        }

        /// <summary>
        /// Tells EditPassword subscribers whether the password was actually changed.
        /// </summary>
        public class EditPasswordEventArgs : EventArgs
        {
            public bool IsEdit;
        }
        public delegate void EditPasswordHandel(object sender, EditPasswordEventArgs e);
    }
}
