/*
 * Backs a login-in-progress view: messages sent with the ShowLoginingText token set the hint text
 * and whether cancelling is allowed, and the cancel command broadcasts a cancel request under the
 * CancelLogin token.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.Enum;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// 登录中控件视图模型
    /// </summary>
    public class LoginingControlModel : CommonModelBase
    {
        private bool _isCanCancel;

        /// <summary>
        /// 是否可以取消
        /// </summary>
        public bool IsCanCancel
        {
            get { return _isCanCancel; }
            set { Set(ref _isCanCancel, value); }
        }

        /// <summary>
        /// 取消登录命令
        /// </summary>
        public System.Windows.Input.ICommand CancelCommand { get; set; }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // CancelCommand stays null until this override runs.
            CancelCommand = new RelayCommand(Cancel);
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Only LoginngTextShowParam messages sent with this token reach the handler.
            Messenger.Default.Register<LoginngTextShowParam>(this, MessengerTokenEnum.ShowLoginingText, ShowLoingText);
        }

        private void ShowLoingText(LoginngTextShowParam param)
        {
            this.Hint = param.Text;
            // Cancelling can be switched off by the sender for each message.
            this.IsCanCancel = param.IsCanCancel;
        }

        /// <summary>
        /// 取消
        /// </summary>
        private void Cancel()
        {
            // Receivers registered for bool under CancelLogin get the value true.
            Messenger.Default.Send(true, MessengerTokenEnum.CancelLogin);
        }
    }
}
