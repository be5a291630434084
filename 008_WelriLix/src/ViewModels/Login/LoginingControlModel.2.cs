/*
 * Backs the logging-in panel. It listens on the Messenger token SHOW_HINT_TEXT for a
 * LoginngTextShowParam and copies its text into Hint and its flag into IsCanCancel. Its cancel
 * command broadcasts true on CANCEL_LOGIN_TOKEN, and whichever listener receives that ends the
 * login.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Input;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.ViewModels.Common;
using WelriLix.Common;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// 登录中ViewModel（LoginingControl.xaml）
    /// </summary>
    public class LoginingControlModel : CommonModelBase
    {
        /// <summary>
        /// 是否显示了取消按钮
        /// </summary>
        private bool _isCanCancel;

        /// <summary>
        /// 是否显示了取消按钮
        /// </summary>
        public bool IsCanCancel
        {
            get
            {
                return _isCanCancel;
            }
            set
            {
                Set(() => IsCanCancel, ref _isCanCancel, value);
            }
        }

        /// <summary>
        /// 取消登录命令
        /// </summary>
        public ICommand CancelCommand { get; set; }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            CancelCommand = new RelayCommand(Cancel);
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Registered with this instance as recipient, so only messages sent with this token
            // reach ShowLoingText.
            Messenger.Default.Register<LoginngTextShowParam>(this, MessengerTokenEnum.SHOW_HINT_TEXT,ShowLoingText);
        }

        private void ShowLoingText(LoginngTextShowParam param)
        {
            Hint = param.Text;
            IsCanCancel =param.IsCanCancel;
        }

        private void Cancel()
        {
            // Cancel only sends a message; this model does not change its own hint or button
            // state.
            Messenger.Default.Send(true, MessengerTokenEnum.CANCEL_LOGIN_TOKEN);
        }
    }
}
