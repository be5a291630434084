/*
 * Wraps one ServerAddressInfo as an entry in a list of server addresses. It exposes the address
 * read-only and tracks whether this entry is the current one. IsCurrent starts from the address's
 * IsLastLogin flag and can be changed afterwards.
 */
using GalaSoft.MvvmLight.Command;
using WelriLix.PlainObject.Login;
using WelriLix.ViewModels.Common;
using System.Windows.Input;

namespace WelriLix.ViewModels.Login
{
    public class ServerAddressInfoModel : CommonModelBase
    {
        /// <summary>
        /// 地址信息
        /// </summary>
        private ServerAddressInfo _addressInfo;

        /// <summary>
        /// 地址信息
        /// </summary>
        public ServerAddressInfo AddressInfo
        {
            // There is no setter, so the entry always wraps the address given to the constructor.
            get { return _addressInfo; }
        }

        /// <summary>
        /// 移除命令
        /// </summary>
        public ICommand RemoveCommand { get; set; }

        /// <summary>
        /// 当前项判断
        /// </summary>
        private bool _isCurrent;

        /// <summary>
        /// 当前项判断
        /// </summary>
        public bool IsCurrent
        {
            get { return _isCurrent; }
            set { Set(() => IsCurrent, ref _isCurrent, value); }
        }

        public ServerAddressInfoModel(ServerAddressInfo info)
        {
            this._addressInfo = info;
            // The flag is copied once at construction. Later changes to info.IsLastLogin do not
            // update IsCurrent.
            this.IsCurrent = info.IsLastLogin;
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            RemoveCommand = new RelayCommand(Remove);
        }

        private void Remove()
        {

        }
    }
}
