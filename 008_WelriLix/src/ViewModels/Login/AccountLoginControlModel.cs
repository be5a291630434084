/*
 * Account-and-password login view model that fills a history list of saved accounts, restores the
 * most recent one and can start an automatic login or a manual one. Both paths show a "logging in"
 * text and call CheckUpdate, with true for automatic and false for manual. When ConnectOpenfire
 * runs, automatic login goes straight to LoginOpenfire with stored credentials, while manual login
 * first checks the account with DataService. The shared _login* fields must be filled before
 * LoginOpenfire runs, and SaveLoginInfo later writes those same fields back to ConfigService. The
 * two checkbox commands keep the rule that automatic login implies a saved password.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.Enum;
using WelriLix.Common;
using WelriLix.Service;
using WelriLix.Services;
using DataService = WelriLix.Service.DataService;
using GalaSoft.MvvmLight.Command;
using WelriLix.PlainObject;
using WelriLix.mvc.Common.Update;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// 账码登录控件视图模型
    /// </summary>
    public class AccountLoginControlModel : LoginTypeBaseModel
    {
        /// <summary>
        /// 所在的登录窗口数据对象
        /// </summary>
        public LoginViewModel Parent { get; set; }

        /// <summary>
        /// Created in Initialize, filled once in Load from ConfigService, and shrunk only by
        /// RemoveUser.
        /// </summary>
        private ObservableCollection<LoginAccountUserData> _userItems;//历史登录账户
        private string _userName;
        private string _password;
        private bool _isSavePassword;//是否保存密码
        private LoginAccountUserData _selectUser;

        /// <summary>
        /// 选择用户信息
        /// </summary>
        public LoginAccountUserData SelectUser
        {
            get { return _selectUser; }
            set { Set(ref _selectUser, value); }
        }

        /// <summary>
        /// 是否保存密码
        /// </summary>
        public bool IsSavePassword
        {
            get { return _isSavePassword; }
            set { Set(ref _isSavePassword, value); }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get { return _password; }
            set { Set(ref _password, value); }
        }

        /// <summary>
        /// 用户名
        /// </summary>
        public string UserName
        {
            get { return _userName; }
            set { Set(ref _userName, value); }
        }

        /// <summary>
        /// 历史登录账户
        /// </summary>
        public ObservableCollection<LoginAccountUserData> UserItems
        {
            get { return _userItems; }
            set { Set(ref _userItems, value); }
        }

        /// <summary>
        /// 选择用户
        /// </summary>
        public System.Windows.Input.ICommand SelectUserCommand { get; set; }

        /// <summary>
        /// 删除历史帐户
        /// </summary>
        public System.Windows.Input.ICommand RemoveUserCommand { get; set; }

        /// <summary>
        /// 保存密码
        /// </summary>
        public System.Windows.Input.ICommand SavePasswordCheckedCommand { get; set; }

        /// <summary>
        /// 自动登录
        /// </summary>
        public System.Windows.Input.ICommand AutoLoginCheckedCommand { get; set; }
        
        /// <summary>
        /// The collection is created here so Load can add to it. Assigning the field directly skips
        /// the change notification that Set would raise.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            _userItems = new ObservableCollection<LoginAccountUserData>();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SelectUserCommand = new RelayCommand(SelectNewUser);
            RemoveUserCommand = new RelayCommand<LoginAccountUserData>(RemoveUser);
            SavePasswordCheckedCommand = new RelayCommand(SavePasswordChecked);
            AutoLoginCheckedCommand = new RelayCommand(AutoLoginChecked);
        }

        /// <summary>
        /// Returns at once once _isLoad is set, so the history list is not filled twice.
        /// </summary>
        public override void Load(bool isAutoStart)
        {
            if (_isLoad)
                return;

            base.Load(isAutoStart);

            List<LoginAccountUserData> users = ConfigService.Instance.GetHistoryLoginAccountUser();
            users.ForEach(_userItems.Add);
            // The account with the latest LastLoginTime becomes the default. For example, of two
            // accounts last used at 09:00 and 10:00, the 10:00 one is chosen. On a tie, the first
            // in history order wins because OrderByDescending is stable.
            LoginAccountUserData defUser = users.OrderByDescending(m => m.LastLoginTime).FirstOrDefault();
            if (defUser != null)
            {
                this.SelectUser = defUser;
                this.UserName = defUser.UserName;
                // This restores Password and IsSavePassword from the stored record, which the
                // auto-login test below reads.
                InitSelectUser(defUser);

                // Automatic login needs all four conditions: a saved password, a user name, an
                // auto-start request and a stored LoginPassword. Otherwise only the fields are
                // prefilled.
                if (this.IsSavePassword && !string.IsNullOrEmpty(this.UserName) && isAutoStart && !string.IsNullOrEmpty(defUser.LoginPassword))//开启自动登录，但是用户名为空则不自动登录
                {
                    this.IsAutoStart = true;
                    // This flag makes ConnectOpenfire skip the server account check and log in
                    // with the stored LoginPassword copied below.
                    _isCurAutoLogin = true;
                    _firstAutoLoginTime = defUser.AutoLoginTime;
                    _loginUserName = defUser.UserName;
                    _loginUserNo = defUser.UserNo;
                    _loginPassword = defUser.LoginPassword;
                    _userType = defUser.UserType;
                    _smeUserId = defUser.SmeUserId;

                    AlterLogWriteAddress(_loginUserName);
                    _isCancelLogin = false;

                    ShowLoginingText("正在登录请稍后...", true);
                    CheckUpdate(true);
                }
                else
                {
                    this.IsAutoStart = false;
                }
            }
            else
            {
                // With no history, every input is cleared and automatic login is off.
                this.Password = string.Empty;
                this.UserName = string.Empty;
                this.IsSavePassword = false;
                this.IsAutoStart = false;
            }
        }

        protected override void Login()
        {
            // Empty input is rejected before base.Login, so no login state is started.
            if (string.IsNullOrEmpty(_userName) || string.IsNullOrEmpty(_password))
            {
                ShowErrorHint("请输入账号密码");
                return;
            }

            base.Login();

            string userName = _userName;

            AlterLogWriteAddress(userName);
            ShowLoginingText("正在登录请稍后...", true);

            CheckUpdate(false);
        }

        protected override void SetCanChangeLoginWay(LoginRule loginRule)
        {
            // The loginRule argument is ignored. Switching away from account login is allowed when
            // SMS or scan-code login is available.
            CanChangeLoginWay = CanSmsLogin || CanScanCodeLogin;
        }

        protected override void ConnectOpenfire()
        {
            // A cancelled login stops here before any server call.
            if (_isCancelLogin)
                return;

            if (_isCurAutoLogin)
            {
                LoginOpenfire();
            }
            else
            {
                CheckServerLogin();
            }
        }

        private void CheckServerLogin()
        {
            // The typed password is sent Base64-encoded together with the shown version. The
            // cancel flag is checked again afterwards, so a cancel made during the call discards
            // the response.
            var response = DataService.Instance.CheckAccountLogin(_userName, EncryptHelper.Base64Encode(_password), UpdateHelper.ShowVersion);
            if (_isCancelLogin)
                return;

            // If ValidPassword returns false, the login stops here without setting any _login*
            // field.
            if (!ValidPassword(response))
                return;

            // A missing SmeUserId is only logged. The login still continues.
            if (string.IsNullOrEmpty(response.Result.SmeUserId))
            {
                LogHelper.WriteLog("【CheckServerLogin】接口返回数据异常，未返回SmeUserId，会导致PDCA相关接口报错");
            }

            // _loginPassword takes the password returned by the server, not the typed one. This
            // value is what SaveLoginInfo stores as LoginPassword for later automatic logins.
            _loginUserName = this._userName;
            _loginUserNo = response.Result.UserId;
            _loginPassword = response.Result.Password;
            _smeUserId = response.Result.SmeUserId;
            _userType = response.Result.UserType;
            LoginOpenfire();
        }

        public override bool SaveLoginInfo()
        {
            base.SaveLoginInfo();

            // The typed Password is stored only when saving the password is checked. LoginPassword
            // and the account identifiers are always stored.
            LoginAccountUserData user = new LoginAccountUserData()
            {
                AutoLoginTime = _firstAutoLoginTime.Value,
                IsSave = _isSavePassword,
                LastLoginTime = _lastLoginTime,
                Password = _isSavePassword ? _password : string.Empty,
                LoginPassword = _loginPassword,
                UserName = _loginUserName,
                UserNo = _loginUserNo,
                SmeUserId=_smeUserId,
                UserType=_userType
            };

            ConfigService.Instance.SaveAccountLoginUser(user);
            return true;
        }

        /// <summary>
        /// 选择新帐户
        /// </summary>
        private void SelectNewUser()
        {
            // Relies on SelectUser already being bound to the chosen item before the command
            // fires.
            InitSelectUser(_selectUser);
        }

        /// <summary>
        /// 初始化选择的帐户
        /// </summary>
        /// <param name="user"></param>
        private void InitSelectUser(LoginAccountUserData user)
        {
            // With no account selected, only the password is cleared and IsSavePassword keeps its
            // value.
            if (user == null)
            {
                this.Password = string.Empty;
                return;
            }

            this.Password = user.IsSave ? user.Password : string.Empty;
            this.IsSavePassword = user.IsSave;
        }
        
        public override LoginWay GetLoginWay()
        {
            return LoginWay.Account;
        }

        public override LoginPageType GetPageType()
        {
            return LoginPageType.AccountLogin;
        }

        /// <summary>
        /// 移除历史帐户
        /// </summary>
        /// <param name="user"></param>
        private void RemoveUser(LoginAccountUserData user)
        {
            // Removes the account from the saved configuration first, then from the visible list.
            ConfigService.Instance.RemoveAccountLoginUser(user);
            _userItems.Remove(user);
        }

        /// <summary>
        /// 自动登录选中事件
        /// </summary>
        private void AutoLoginChecked()
        {
            // Turning automatic login on forces a saved password, because automatic login needs a
            // stored password.
            if (this.IsAutoStart)
            {
                this.IsSavePassword = true;
            }
        }

        /// <summary>
        /// 是否保存密码选中事件
        /// </summary>
        private void SavePasswordChecked()
        {
            // Turning saving off also turns automatic login off, the reverse of AutoLoginChecked.
            if (!IsSavePassword)
            {
                IsAutoStart = false;
            }
        }
    }
}
