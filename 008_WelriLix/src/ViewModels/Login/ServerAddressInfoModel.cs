/*
 * Wraps one ServerAddressInfo for display in a list of server addresses, with a bindable IsCurrent
 * flag and a remove command.
 */
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;
using WelriLix.PlainObject.Login;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Login
{
    public class ServerAddressInfoModel : CommonModelBase
    {
        private ServerAddressInfo _addressInfo;

        private bool _isCurrent;

        public ServerAddressInfoModel(ServerAddressInfo info)
        {
            _addressInfo = info;
            // The current marker starts from the address's IsLastLogin flag and can then change
            // independently of it.
            IsCurrent = info.IsLastLogin;
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            RemoveCommand = new RelayCommand(Remove);
        }

        public ServerAddressInfo AddressInfo => _addressInfo;

        public ICommand RemoveCommand { get; set; }

        public bool IsCurrent
        {
            get { return _isCurrent; }
            set { Set(() => IsCurrent, ref _isCurrent, value); }
        }

        private void Remove()
        {

        }

    }
}
