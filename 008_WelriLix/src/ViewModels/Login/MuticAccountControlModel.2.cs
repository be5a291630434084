/*
 * Shows the accounts linked to one phone number and reports the user's choice. A MuticAccountInfo
 * message fills the account list and a masked phone number. The view's commands then send a
 * MuticAccountParam under MuticAccountSelectResult: IsSelect true with the chosen account, or
 * IsSelect false to go back to phone login.
 */
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Login
{
    public class MuticAccountControlModel : CommonModelBase
    {
        /// <summary>
        /// 账户集合
        /// </summary>
        private ObservableCollection<JsonPhoneCodeResultInfo> _accountItems;

        /// <summary>
        /// 选择的账户
        /// </summary>
        private JsonPhoneCodeResultInfo _selectAccount;

        /// <summary>
        /// 手机号显示
        /// </summary>
        private string _phoneShow;
        /// <summary>
        /// 手机号
        /// </summary>
        private string _phoneNumber;

        /// <summary>
        /// 选择的账户
        /// </summary>
        public JsonPhoneCodeResultInfo SelectAccount
        {
            get { return _selectAccount; }
            set { Set(() => SelectAccount, ref _selectAccount, value); }
        }

        /// <summary>
        /// 手机号显示
        /// </summary>
        public string PhoneShow
        {
            get { return _phoneShow; }
            set { Set(() => PhoneShow, ref _phoneShow, value); }
        }

        /// <summary>
        /// 账号集合
        /// </summary>
        public ObservableCollection<JsonPhoneCodeResultInfo> AccountItems
        {
            get { return _accountItems; }
            set { Set(() => AccountItems, ref _accountItems, value); }
        }

        /// <summary>
        /// 选择账户改变命令
        /// </summary>
        public ICommand SelectAccountChangedCommand { get; set; }

        /// <summary>
        /// 重新登录（手机号登录）
        /// </summary>
        public ICommand ReturnLoginCommand { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            // The collection is created once here. Later loads clear and refill this same
            // instance, so the bound view gets Clear and Add notifications without AccountItems
            // itself being replaced.
            _accountItems = new ObservableCollection<JsonPhoneCodeResultInfo>();
          
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SelectAccountChangedCommand = new RelayCommand(SelectAccountChanged);
            ReturnLoginCommand = new RelayCommand(ReturnLogin);
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            Messenger.Default.Register<MuticAccountParam>(this, MessengerTokenEnum.MuticAccountInfo, MuticAccountLoad);
        }

        /// <summary>
        /// 选择的账号改变命令
        /// </summary>
        private void SelectAccountChanged()
        {
            // Nothing is sent while no account is selected, for example right after
            // MuticAccountLoad resets the selection.
            if (_selectAccount == null)
            {
                return;
            }
           this. MuticAccountSelectCompleted(new MuticAccountParam()
            {
                IsSelect = true,
                SelectAccount = _selectAccount,
            });
        }

        /// <summary>
        /// 重新登录(返回到手机登录界面)
        /// </summary>
        private void ReturnLogin()
        {
            MuticAccountSelectCompleted(new MuticAccountParam
            {
                IsSelect = false,
            });
        }

        /// <summary>
        /// 加载账户集合
        /// </summary>
       /// <param name="param"></param>
        private void MuticAccountLoad(MuticAccountParam param)
        {
            this.PhoneShow = GetShowPhone(param.phoneNumber);
            // The previous selection is cleared before refilling, so a choice from an earlier list
            // does not carry over.
            this.SelectAccount = null;
            this._accountItems.Clear();
            // Accounts are added in the order they appear in the message.
            param.AccountInfos.ForEach(_accountItems.Add);
        }

        /// <summary>
        /// 将手机号中间部分换成*
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        private string GetShowPhone(string phoneNumber)
        {
            // Keeps the first three and last three characters with exactly five asterisks between,
            // so "13812345678" becomes "138*****678". The number must have at least three
            // characters.
            return $"{phoneNumber.Substring(0, 3)}*****{phoneNumber.Substring(phoneNumber.Length - 3)}";
        }

        /// <summary>
        /// 多账号选择完成
        /// </summary>
        /// <param name="param"></param>
        private void MuticAccountSelectCompleted(MuticAccountParam param)
        {
            // Only handlers registered for MuticAccountParam with the MuticAccountSelectResult
            // token receive this result.
            Messenger.Default.Send(param, MessengerTokenEnum.MuticAccountSelectResult);
        }
    }
}
