/*
 * Drives the account-and-password login screen. Load fills the saved-user list from ConfigService,
 * preselects the user with the latest LastLoginTime, and then either starts an automatic login or
 * checks whether a picture captcha is needed. Login validates the typed name, the password and any
 * shown captcha before handing off through CheckUpdate. ConnectOpenfire then calls either
 * AutoLogin or CheckServerLogin, which verifies the credentials with DataService before calling
 * LoginOpenfire. _opsId and _curOpsIdOfUserName are written only inside the locked
 * RefreshValidCodeStatus, so background checks started from focus loss, Load and user selection
 * run one at a time, and SaveLoginInfo persists the captured login fields afterwards.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.MvcModel;
using WelriLix.Services;
using WelriLix.ViewModels.Common;
using WelriLix.Common;
using System;
using WelriLix.PlainObject;
using System.Threading.Tasks;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// 【账号登录】ViewModel（AccountLoginControl.xaml）
    /// </summary>
    public class AccountLoginControlModel : LoginTypeBaseModel
    {
        /// <summary>
        /// Lock held by RefreshValidCodeStatus, so concurrent background checks read and write
        /// _opsId and _curOpsIdOfUserName one at a time.
        /// </summary>
        private System.Object _checkImageLock = new System.Object();
        /// <summary>
        /// 用户项集
        /// </summary>
        private ObservableCollection<LoginAccountUserData> _userItems;
        /// <summary>
        /// 选中的用户数据
        /// </summary>
        private LoginAccountUserData _selectUser;
        /// <summary>
        /// 账号
        /// </summary>
        private string _userName;
        /// <summary>
        /// 密码
        /// </summary>
        private string _password;
        /// <summary>
        /// 保存密码
        /// </summary>
        private bool _isSavePassword;
        /// <summary>
        /// Identifier returned together with the captcha flag by GetIsShowImageValidCode; it goes
        /// to the captcha control and to CheckAccountLogin, and an empty value makes
        /// CheckServerLogin fetch it again.
        /// </summary>
        private string _opsId;
        /// <summary>
        /// 选中的用户数据
        /// </summary>
        public LoginAccountUserData SelectUser
        {
            get
            {
                return _selectUser;
            }
            set
            {
                Set(() => SelectUser, ref _selectUser, value);
            }
        }

        /// <summary>
        /// 保存密码
        /// </summary>
        public bool IsSavePassword
        {
            get
            {
                return _isSavePassword;
            }
            set
            {
                Set(() => IsSavePassword, ref _isSavePassword, value);
            }
        }

        /// <summary>
        /// 密码
        /// </summary>
        public string Password
        {
            get
            {
                return _password;
            }
            set
            {
                Set(() => Password, ref _password, value);
            }
        }

        /// <summary>
        /// 账号
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                Set(() => UserName, ref _userName, value);
            }
        }

        private ValidCodeBaseModel _validCodeControlModel;
        /// <summary>
        /// 图形验证码
        /// </summary>
        public ValidCodeBaseModel ValidCodeControlModel
        {
            get
            {
                return _validCodeControlModel;
            }
            set
            {
                Set(() => ValidCodeControlModel, ref _validCodeControlModel, value);
            }
        }

        /// <summary>
        /// 用户项集
        /// </summary>
        public ObservableCollection<LoginAccountUserData> UserItems
        {
            get
            {
                return _userItems;
            }
            set
            {
                Set(() => UserItems, ref _userItems, value);
            }
        }

        #region command

        /// <summary>
        /// 选择新用户
        /// </summary>
        public ICommand SelectUserCommand { get; set; }

        /// <summary>
        /// 删除用户
        /// </summary>
        public ICommand RemoveUserCommand { get; set; }

        /// <summary>
        /// 保存密码
        /// </summary>
        public ICommand SavePasswordCheckedCommand { get; set; }

        /// <summary>
        /// 自动登录
        /// </summary>
        public ICommand AutoLoginCheckedCommand { get; set; }
        
        /// <summary>
        /// 当前账号值更改时
        /// </summary>
        public ICommand UserNameLostFocusCommand { get; set; }

        #endregion

        #region override

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Assigned to the field directly; Load later adds the history users into this same
            // instance.
            _userItems = new ObservableCollection<LoginAccountUserData>();
            ValidCodeControlModel = new ValidCodeBaseModel();
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SelectUserCommand = new RelayCommand(SelectNewUser);
            RemoveUserCommand = new RelayCommand<LoginAccountUserData>(RemoveUser);
            SavePasswordCheckedCommand = new RelayCommand(SavePasswordChecked);
            AutoLoginCheckedCommand = new RelayCommand(AutoLoginChecked);
            UserNameLostFocusCommand = new RelayCommand(UserNameLostFocus);
        }

        /// <summary>
        /// 输入框失去焦点时事件处理
        /// </summary>
        private void UserNameLostFocus()
        {
            // Runs the captcha check on a worker task, off the calling thread; the task reads
            // _userName only when it actually runs.
            Task.Factory.StartNew(RefreshValidCodeStatus);
        }

        /// <summary>
        /// 刷新图片验证码状态
        /// </summary>
        private void RefreshValidCodeStatus()
        {
            RefreshValidCodeStatus(_userName);
        }

        /// <summary>
        /// 刷新图片验证码状态
        /// </summary>
        private void RefreshValidCodeStatus(string userName)
        {
            lock (_checkImageLock)
            {
                // Skips the query when this name was already checked and an opsId is held. For
                // example, leaving the box on 'abc' twice queries once, but if the first query
                // returned an empty opsId the second one queries again.
                if (userName == _curOpsIdOfUserName && !string.IsNullOrEmpty(_opsId))
                {
                    return;
                }
                // The name is recorded before the query, so a later call for the same name reaches
                // the early return above.
                ClearErrorHint();
                _curOpsIdOfUserName = userName;
                Tuple<bool, string> tuple = DataService.Instance.GetIsShowImageValidCode("account", userName);
                bool flag = tuple.Item1;
                _opsId = tuple.Item2;

                ValidCodeControlModel.SetShowStatus(flag, _opsId);
            }
        }

        /// <summary>
        /// 当前已经刷新图片验证码状态的账号
        /// </summary>
        private string _curOpsIdOfUserName;

        /// <summary>
        /// 加载数据
        /// </summary>
        public override void Load(bool isAutoStart)
        {
            if (this._isLoad)
            {
                return;
            }
            base.Load(isAutoStart);

            // Every saved user goes into the list, but only the one with the greatest
            // LastLoginTime is preselected: if A is older than B, B is chosen whatever the list
            // order.
            var users = ConfigService.Instance.GetHistoryLoginAccountUser();
            users.ForEach(_userItems.Add);
            var user = users.OrderByDescending(m => m.LastLoginTime).FirstOrDefault();
            if (user != null)
            {
                SelectUser = user;
                UserName = user.UserName;
                // Must run before the check below, because it sets IsSavePassword from the saved
                // user's IsSave flag.
                InitSelectUser(user);
                // Auto login needs a saved password, a non-empty name and the isAutoStart request;
                // the saved identity and long token are copied into the fields that SaveLoginInfo
                // writes back.
                if ((IsSavePassword&& !string.IsNullOrEmpty(UserName)) && isAutoStart)
                {
                    IsAutoStart = true;
                    _isCurAutoLogin = true;
                    _firstAutoLoginTime = user.AutoLoginTime;
                    _loginUserName = user.UserName;
                    _loginUserNo = user.UserNo;
                    // Falls back to UserNo when the saved user has no ImId.
                    _loginImId = string.IsNullOrEmpty(user.ImId) ? user.UserNo : user.ImId;
                    _userType = user.UserType;
                    _smeUserId = user.SmeUserId;
                    _longToken = user.LongToken;
                    AlterLogWriteAddress(_loginUserName);
                    // Reset so that a cancel from an earlier attempt does not stop this one at the
                    // _isCancelLogin checks in ConnectOpenfire and CheckServerLogin.
                    _isCancelLogin = false;
                    ShowLoginingText("正在登录请稍候...", true);
                    CheckUpdate(true);
                }
                else
                {
                    IsAutoStart = false;
                    // Without auto login, only the captcha status for the preselected name is
                    // refreshed, in the background.
                    Task.Factory.StartNew(RefreshValidCodeStatus);
                }
            }
            else
            {
                // With no saved users, all inputs start empty and both options start off.
                Password = string.Empty;
                UserName = string.Empty;
                IsSavePassword = false;
                IsAutoStart = false;
            }
        }

        protected override void Login()
        {
            // Checks the backing fields; an empty name or password stops here, before any login
            // state changes.
            if (string.IsNullOrEmpty(_userName)
                || string.IsNullOrEmpty(_password))
            {
                ShowErrorHint("请输入账号密码");
                return;
            }
            string validCode;
            // A captcha is required only while the control shows one; if TryGetValidCode fails,
            // the user gets the enter-code hint.
            if (ValidCodeControlModel.IsShow&&!ValidCodeControlModel.TryGetValidCode(out validCode))
            {
                ShowErrorHint("请输入验证码");
                return;
            }
            base.Login();
            var curUserName = _userName;
            // The typed name is captured as _loginUserName, which is the name SaveLoginInfo later
            // stores.
            _loginUserName = curUserName;
            AlterLogWriteAddress(curUserName);
            ShowLoginingText("正在登录请稍候...", true);
            // false marks a manual login; Load passes true on the automatic path.
            CheckUpdate(false);
        }

        protected override void SetCanChangeLoginWay(LoginRule loginRule)
        {
            // The rule argument is not consulted: switching away is allowed whenever SMS or
            // scan-code login is available.
            CanChangeLoginWay = CanSmsLogin || CanScanCodeLogin;
        }

        /// <summary>
        /// 连接openfire
        /// </summary>
        protected override void ConnectOpenfire()
        {
            // A cancelled attempt stops here; otherwise a login started automatically by Load goes
            // through AutoLogin and a manual one through CheckServerLogin.
            if (_isCancelLogin)
            {
                return;
            }
            if (_isCurAutoLogin)
            {
                AutoLogin("00");
                return;
            }
            CheckServerLogin();
        }

        /// <summary>
        /// Sends the name, password, opsId and captcha to DataService. On status 200 it stores the
        /// returned values and continues to LoginOpenfire; any other status shows its message and
        /// may show or refresh the captcha.
        /// </summary>
        private void CheckServerLogin()
        {
            string validCode;
            ValidCodeControlModel.TryGetValidCode(out validCode);
            // With no opsId yet, it is fetched synchronously on this thread for the current
            // _userName.
            if (string.IsNullOrEmpty(_opsId))
            {
                RefreshValidCodeStatus();

                // If the fetch still produced no opsId, the failure is shown and logged.
                if (string.IsNullOrEmpty(_opsId))
                {
                    LoginError("登录失败");
                    LogHelper.Info("账号密码登录时，opsid为空，登录失败");
                }
                // The fetch above may have just turned the captcha on, in which case no code has
                // been entered yet.
                if(ValidCodeControlModel.IsShow&&string.IsNullOrEmpty(validCode))
                {
                    //从连接服务器登录到此处，会先进行判断图片验证码是否为空，再进行调用CheckServerLogin方法
                    //因此文本框为空时不需要弹出提示框
                    return;
                }
            }
            string userName, longToken;
            // On success, the userName output is kept as _token and longToken as _longToken.
            var result = DataService.Instance.CheckAccountLogin(_userName, _password,_opsId, validCode, out userName, out longToken);
            // Checked again because a cancel can arrive while CheckAccountLogin is running.
            if (_isCancelLogin)
            {
                //直接取消登录请求
                return;
            }
            string errMsg;
            if (!TryGetLoginResult(result, out errMsg))
            {
                LoginError(errMsg);
                if(result.Status== 2003)
                {
                    //当密码错误时，显示图片验证码
                    ValidCodeControlModel.SetShowStatus(true, _opsId);
                }
                else
                {
                    if(ValidCodeControlModel.IsShow)
                    {
                        //当已经显示验证码时，如果登录失败则需要刷新验证码
                        ValidCodeControlModel.SetShowStatus(true, _opsId);
                    }
                }
                return;
            }
            _token = userName;
            _longToken = longToken;
            LoginOpenfire();
        }

        /// <summary>
        /// 尝试获取登录结果
        /// </summary>
        /// <param name="result"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        private bool TryGetLoginResult(Json_ResposeBase result, out string errorMsg)
        {
            // Only status 200 counts as success; any other status hands back the response Message
            // as the error text.
            if (result.Status == 200)
            {
                errorMsg = null;
                return true;
            }
            errorMsg = result.Message;
            return false;
        }

        /// <summary>
        /// The return value of base.SaveLoginInfo is ignored, and true is always returned. The
        /// record is built from the fields captured at login time, such as _loginUserName, not from
        /// the current UserName box.
        /// </summary>
        public override bool SaveLoginInfo()
        {
            base.SaveLoginInfo();

            // AutoLoginTime is stamped with the current time on every save. The password is stored
            // only when the IsSave flag is set, and InitSelectUser shows it only when that flag is set.
            var user = new LoginAccountUserData
            {
                AutoLoginTime = DateTime.Now,
                IsSave = _isSavePassword,
                LastLoginTime = _lastLoginTime,
                Password = _isSavePassword ? _password : string.Empty,
                UserName = _loginUserName,
                UserNo = _loginUserNo,
                SmeUserId = _smeUserId,
                UserType = _userType,
                ImId = _loginImId,
                LongToken=_longToken
            };

            ConfigService.Instance.SaveAccountLoginUser(user);
            return true;
        }

        /// <summary>
        /// Runs when a saved user is picked: it clears the old error, applies the stored password
        /// and save flag, and starts the captcha check for that user's name in the background. A
        /// null or nameless selection skips the check.
        /// </summary>
        private void SelectNewUser()
        {
            ClearErrorHint();
            InitSelectUser(_selectUser);
            if (!string.IsNullOrEmpty(_selectUser?.UserName))
            {
                Task.Factory.StartNew(()=> RefreshValidCodeStatus(_selectUser.UserName));
            }
        }

        /// <summary>
        /// 初始化已选的用户数据
        /// </summary>
        /// <param name="user"></param>
        private void InitSelectUser(LoginAccountUserData user)
        {
            // Null clears the password but leaves IsSavePassword unchanged; otherwise the password
            // is shown only if the user was saved with IsSave set.
            if (user == null)
            {
                Password = string.Empty;
                return;
            }
            Password = user.IsSave ? user.Password : string.Empty;
            IsSavePassword = user.IsSave;
        }

        public override LoginWay GetLoginWay()
        {
            return LoginWay.ACCOUNT;
        }

        public override LoginPageType GetPageType()
        {
            return LoginPageType.ACCOUNT;
        }

        #endregion

        /// <summary>
        /// 删除指定用户
        /// </summary>
        /// <param name="user"></param>
        private void RemoveUser(LoginAccountUserData user)
        {
            // Removes the user from the saved configuration first, then from the bound list;
            // SelectUser is left unchanged here.
            ConfigService.Instance.RemoveAccountLoginUser(user);
            _userItems.Remove(user);
        }

        /// <summary>
        /// Keeps the two options consistent: turning auto login on forces save password on, and
        /// SavePasswordChecked turns auto login off when save password is cleared, so these toggles
        /// never leave auto login on without a saved password.
        /// </summary>
        private void AutoLoginChecked()
        {
            if (IsAutoStart)
            {
                IsSavePassword = true;
            }
        }

        /// <summary>
        /// Turning save password on leaves auto login as it was.
        /// </summary>
        private void SavePasswordChecked()
        {
            if (!IsSavePassword)
            {
                IsAutoStart = false;
            }
        }
    }
}
