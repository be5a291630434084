/*
 * Lets the user choose among several accounts linked to one phone number and reports the outcome.
 * A JumpMuticPage message fills the list and a masked phone string. Choosing an account or going
 * back each sends a MuticAccountParam with the MuticAccountSelectCompleted token: IsSelect true
 * with the chosen account, or IsSelect false with none.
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
        private ObservableCollection<JsonAccountInfo> _accountItems;

        private string _phoneShow;

        private JsonAccountInfo _selectAccount;

        public JsonAccountInfo SelectAccount
        {
            get => _selectAccount;
            set => Set(() => SelectAccount, ref _selectAccount, value);
        }

        public string PhoneShow
        {
            get => _phoneShow;
            set => Set(() => PhoneShow, ref _phoneShow, value);
        }

        public ObservableCollection<JsonAccountInfo> AccountItems
        {
            get => _accountItems;
            set => Set(() => AccountItems, ref _accountItems, value);
        }

        public ICommand SelectAccountChangedCommand { get; set; }

        public ICommand ReturnLoginCommand { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            _accountItems = new ObservableCollection<JsonAccountInfo>();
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
            Messenger.Default.Register<MuticAccountParam>(this, MessengerTokenEnum.JumpMuticPage,
                MuticAccountLoad);
        }

        /// <summary>
        /// Runs on the selection-changed command; a null selection, as set while the list is
        /// refilled, sends nothing.
        /// </summary>
        private void SelectAccountChanged()
        {
            if (_selectAccount == null)
            {
                return;
            }
            MuticAccountSelectCompleted(new MuticAccountParam()
            {
                IsSelect = true,
                SelectAccount = _selectAccount
            });
        }

        private void ReturnLogin()
        {
            MuticAccountSelectCompleted(new MuticAccountParam()
            {
                IsSelect = false
            });
        }

        private void MuticAccountLoad(MuticAccountParam param)
        {
            PhoneShow = GetShowPhone(param.phoneNumber);
            // Selection is cleared before refilling so a choice made for an earlier phone number
            // cannot be resent.
            SelectAccount = null;
            _accountItems.Clear();
            param.AccountInfos.ForEach(_accountItems.Add);
        }

        private string GetShowPhone(string phoneNumber)
        {
            // Keeps the first and last three characters around five asterisks, e.g. 12345678901
            // becomes 123*****901; the number needs at least three characters or Substring throws.
            return $"{phoneNumber.Substring(0, 3)}*****{phoneNumber.Substring(phoneNumber.Length - 3)}";
        }

        private void MuticAccountSelectCompleted(MuticAccountParam param)
        {
            Messenger.Default.Send(param, MessengerTokenEnum.MuticAccountSelectCompleted);
        }
    }
}
