/*
 * Drives SMS login: the user types a phone number, requests a dynamic code, possibly passes an
 * image captcha first, then logs in with the code. _LastOpsId ties the steps together:
 * IsDisplayValidCode fills it, and the code request, the captcha resend, CheckSmsValidLogin and
 * the multi-account selection all send it back to DataService. When the server reports several
 * accounts for one number, the list goes out over the Messenger and the choice comes back through
 * MuticAccountSelectCompleted. Load can instead start an automatic login from saved history, and
 * SaveLoginInfo writes that history back.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.MvcModel;
using WelriLix.Services;
using WelriLix.Theme;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// 短信登陆控制器
    /// </summary>
    public class SmsLoginControlModel : LoginTypeBaseModel
    {
        /// <summary>
        /// 重新获取动态码
        /// </summary>
        private static string _countDownDefaultText = "获取动态码";


        public SmsLoginControlModel()
        {
        }

        #region 属性

        private bool _isGetDynamicEnable = true;

        private string _phoneNumber;

        private ValidCodeControlModel _validCodeControlModel;

        /// <summary>
        /// 动态码
        /// </summary>
        private string _dynamicCode;

        private bool _isLoginEnable;

        private List<JsonAccountInfo> _accountInfos;

        /// <summary>
        /// History record that started an automatic login; SaveLoginInfo updates it instead of
        /// building a new one.
        /// </summary>
        private LoginSmsUserData _autoLoginData;

        private bool _isShowHelp;

        /// <summary>
        /// 是否显示帮助
        /// </summary>
        public bool IsShowHelp
        {
            get { return _isShowHelp; }
            set { Set(() => IsShowHelp, ref _isShowHelp, value); }
        }

        public bool IsLoginEnable
        {
            get { return _isLoginEnable; }
            set
            {
                Set(() => IsLoginEnable, ref _isLoginEnable, value);
            }
        }

        public string DynamicCode
        {
            get { return _dynamicCode; }
            set
            {
                Set(() => DynamicCode, ref _dynamicCode, value);
            }
        }

        private string _countDownText = _countDownDefaultText;

        public string CountDownText
        {
            get { return _countDownText; }
            set { Set(() => CountDownText, ref _countDownText, value); }
        }

        public bool IsGetDynamicEnable
        {
            get { return _isGetDynamicEnable; }
            set
            {
                Set(() => IsGetDynamicEnable, ref _isGetDynamicEnable, value);
            }
        }

        public ValidCodeControlModel ValidCodeControlModel
        {
            get { return _validCodeControlModel; }
            set { Set(() => ValidCodeControlModel, ref _validCodeControlModel, value); }
        }

        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set { Set(() => PhoneNumber, ref _phoneNumber, value); }
        }

        public ICommand GetSmsDynamicCodeCommand { get; set; }

        public ICommand DynamicCodeChangedCommand { get; set; }

        public ICommand GetDynamicCodeErrorCommand { get; set; }

        public ICommand PhoneNumberChangedCommand { get; set; }

        #endregion 属性

        #region 注册命令

        /// <summary>
        /// The captcha popup model is created here, and its completion event routes a typed captcha
        /// back into SendValidToServer.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            ValidCodeControlModel = new ValidCodeControlModel();
            ValidCodeControlModel.ValidCodeCompleted += ValidCodeControlModelOnValidCodeCompleted;
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            GetSmsDynamicCodeCommand = new RelayCommand(GetSmsDynamicCode);
            DynamicCodeChangedCommand = new RelayCommand(DynamicCodeChanged);
            GetDynamicCodeErrorCommand = new RelayCommand(GetDynamicCodeError);
            PhoneNumberChangedCommand = new RelayCommand(PhoneNumberChanged);
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Receives the account picked on the multi-account page that JumpMuticAccountPage
            // opened.
            Messenger.Default.Register<MuticAccountParam>(this, MessengerTokenEnum.SelectAccountCompleted,
                MuticAccountSelectCompleted);
        }

        #endregion 注册命令

        #region 方法
		        /// <summary>
		        /// Returns at once if already loaded. Without a saved SMS user, auto start is
		        /// turned off. Otherwise the phone number is restored, and the saved identity and
		        /// long token are loaded for an automatic login only when auto start was requested
		        /// and a default account with a non-empty UserNo exists. In every other case auto
		        /// start is turned off.
		        /// </summary>
		        public override void Load(bool isAutoStart)
        {
            if (_isLoad)
            {
                return;
            }
            base.Load(isAutoStart);
            var userData = ConfigService.Instance.GetHistoryLoginSmsUser();
            if (userData == null)
            {
                IsAutoStart = false;
                return;
            }

            PhoneNumber = userData.PhoneNumber;


            if (userData.Account != null && userData.Account.Any() && isAutoStart)
            {
                var account = userData.Account.FirstOrDefault(m => m.IsDefault);
                if (account != null && !string.IsNullOrEmpty(account.UserNo))
                {
                    _autoLoginData = userData;
                    _isCurAutoLogin = true;
                    _firstAutoLoginTime = userData.AutoLoginTime;
                    ShowLoginingText("正在登录请稍候...", true);
                    _loginUserName = account.UserName;
                    _loginUserNo = account.UserNo;
                    // An account without an ImId uses its UserNo in its place.
                    _loginImId = string.IsNullOrEmpty(account.ImId) ? account.UserNo : account.ImId;
                    _userType = account.UserType;
                    _smeUserId = account.SmeUserId;
                    _longToken = account.LongToken;
                    AlterLogWriteAddress(userData.PhoneNumber);
                    CheckUpdate(true);
                }
                else
                {
                    IsAutoStart = false;
                }
            }
        }

        /// <summary>
        /// 获取短信动态码
        /// </summary>
        private void GetSmsDynamicCode()
        {
            // Checks the number, then asks whether an image captcha is needed. If it is, the popup
            // is shown and the request waits for ValidCodeControlModelOnValidCodeCompleted;
            // otherwise the code is requested at once with the operation id just obtained.
            if (string.IsNullOrWhiteSpace(_phoneNumber))
            {
                ShowErrorHint("请输入正确的手机号码");
                return;
            }
            var phoneNumber = _phoneNumber.Trim();
            if (!CheckPhoneNumberValid(phoneNumber))
            {
                ShowErrorHint("手机号码格式错误");
                return;
            }
            if (IsDisplayValidCode())
            {
                return;
            }
            SendValidToServer(_phoneNumber, _LastOpsId, null);
        }

        /// <summary>
        /// Operation id from the last captcha check; null until a code has been requested, then
        /// reused by every later server call in this login.
        /// </summary>
        private string _LastOpsId;

        /// <summary>
        /// Asks the server whether this number needs an image captcha; Item2 is the operation id
        /// and is stored even when no captcha is needed.
        /// </summary>
        private bool IsDisplayValidCode()
        {
            var ty = DataService.Instance.GetIsShowImageValidCode("phone", _phoneNumber);
            _LastOpsId = ty.Item2;
            if (ty.Item1)
            {
                ValidCodeControlModel.ValidCodeModel.SetShowStatus(ty.Item1, ty.Item2);
            }
            return ty.Item1;
        }

        /// <summary>
        /// True while the resend countdown runs; it keeps the request button disabled even for a
        /// valid number.
        /// </summary>
        private bool _isCountDown;

        private void PhoneNumberChanged()
        {
            if (CheckPhoneNumberValid(_phoneNumber) && !_isCountDown)
            {
                IsGetDynamicEnable = true;
            }
            else
            {
                IsGetDynamicEnable = false;
            }
        }

        private bool CheckPhoneNumberValid(string phoneNumber)
        {
            // Eleven digits, a leading 1 and a second digit from 3 to 9: "13900000000" matches,
            // "12900000000" fails on the second digit, and a 10-digit number fails the length.
            var regex = new Regex("^1[3-9]\\d{9}$"); //验证手机号码
            return regex.IsMatch(phoneNumber);
        }

        /// <summary>
        /// The flag is set before re-evaluating so the button disables at once. The background task
        /// then counts 59 down to 0, one second per step (about a minute), resets the caption and
        /// re-enables the button if the number is still valid.
        /// </summary>
        private void StartCountDown()
        {
            _isCountDown = true;
            PhoneNumberChanged();
            Task.Factory.StartNew(() =>
            {
                for (int i = 59; i >= 0; i--)
                {
                    CountDownText = $"{i}s重发";
                    Thread.Sleep(1000);
                }
                CountDownText = _countDownDefaultText;
                _isCountDown = false;
                PhoneNumberChanged();
            });
        }

        /// <summary>
        /// The request runs on a worker task and the result is handled in a continuation. Null
        /// means the call failed. 200 means the SMS was sent and starts the countdown. 2003 means
        /// the server wants an image captcha, so the popup opens under the same opsId. Any other
        /// status shows the server's message.
        /// </summary>
        private void SendValidToServer(string phoneNumber, string opsId, string captcha)
        {
            LoadingText = "发送验证码...";
            IsShowLoading = true;
            Task.Factory.StartNew(() =>
            {
                return DataService.Instance.GetVaildCode(phoneNumber, opsId, captcha);
            }).ContinueWith(task =>
            {
                IsShowLoading = false;
                var result = task.Result;
                if (result == null)
                {
                    ShowErrorHint("发送失败");
                    return;
                }
                switch (result.Status)
                {
                    case 200:
                        ShowSuccessHint("短信动态码已发送，请注意看手机");
                        StartCountDown();
                        return;
                    case 2003:
                        //需要动态码
                        ValidCodeControlModel.ValidCodeModel.SetShowStatus(true, opsId);
                        return;
                    default:
                        ShowErrorHint(result.Message);
                        return;
                }
            });
        }

        /// <summary>
        /// Only a submitted captcha resends the request; the popup is closed first, and the same
        /// operation id is reused with the typed code.
        /// </summary>
        private void ValidCodeControlModelOnValidCodeCompleted(bool isCompleted, string validCode)
        {
            if (!isCompleted)
            {
                return;
            }
            ValidCodeControlModel.ValidCodeModel.IsShow = false;
            SendValidToServer(_phoneNumber, _LastOpsId, validCode);
        }

        /// <summary>
        /// Rejects an empty or malformed number and a missing code before anything starts; the code
        /// itself is checked against the server later, in CheckSmsValidLogin.
        /// </summary>
        protected override void Login()
        {
            if (string.IsNullOrWhiteSpace(_phoneNumber))
            {
                ShowErrorHint("请输入正确的手机号码");
                return;
            }
            var phoneNumber = _phoneNumber.Trim();
            if (!CheckPhoneNumberValid(phoneNumber))
            {
                ShowErrorHint("手机号码格式错误");
                return;
            }
            if (string.IsNullOrEmpty(_dynamicCode))
            {
                ShowErrorHint("请输入正确的动态码");
                return;
            }
            var dynamicCode = _dynamicCode.Trim();
            base.Login();
            AlterLogWriteAddress(phoneNumber);
            ShowLoginingText("正在登录请稍候...", true);
            CheckUpdate(false);
        }

        protected override void SetCanChangeLoginWay(LoginRule loginRule)
        {
            // The rule argument is not read: switching away from SMS is allowed whenever account
            // or scan-code login is available.
            CanChangeLoginWay = CanAccountLogin || CanScanCodeLogin;
        }

        private void MuticAccountSelectCompleted(MuticAccountParam param)
        {
            // IsSelect false means the user backed out, so the error hint is cleared and the SMS
            // page is shown again.
            if (param.IsSelect)
            {
                JumpPage(LoginPageType.LoginingPage);
                // The selected account is exchanged for tokens under the same operation id; if
                // that fails, a login error is reported.
                if (DataService.Instance.SelectLoginUserName(_LastOpsId
                    , param.SelectAccount.UserId
                    , out var token, out var longToken))
                {
                    JsonAccountLogin(param.SelectAccount, token, longToken);
                }
                else
                {
                    LoginError("无法连接服务器，请确认服务器是否正常");
                }
            }
            else
            {
                ClearErrorHint();
                JumpPage(GetPageType());
            }
        }

        /// <summary>
        /// Keeps the tokens for the session and posts LoginOpenfire to the captured synchronization
        /// context.
        /// </summary>
        private void JsonAccountLogin(JsonPhoneCodeResultInfo userInfo, string token, string longToken)
        {
            _token = token;
            _longToken = longToken;
            SyncContextPost(() =>
            {
                LoginOpenfire();
            });
        }

        private void DynamicCodeChanged()
        {
            // Login is enabled as soon as the code is not blank.
            IsLoginEnable = !string.IsNullOrWhiteSpace(_dynamicCode);
        }

        private void GetDynamicCodeError()
        {
        }

        #endregion 方法

        public override LoginWay GetLoginWay()
        {
            return LoginWay.Sms;
        }

        public override LoginPageType GetPageType()
        {
            return LoginPageType.SmsLoginPage;
        }

        /// <summary>
        /// Auto login reuses the saved long token; a manual login must first verify the typed
        /// dynamic code.
        /// </summary>
        protected override void ConnectOpenfire()
        {
            if (_isCurAutoLogin)
            {
                AutoLogin("01");
            }
            else
            {
                CheckSmsValidLogin();
            }
        }

        /// <summary>
        /// 检查登录
        /// </summary>
        private void CheckSmsValidLogin()
        {
            // Without an operation id no code was requested in this session, so there is nothing
            // to verify against.
            if (string.IsNullOrEmpty(_LastOpsId))
            {
                LoginError("请获短信动态验证码");
                return;
            }
            if (!DataService.Instance.CheckValidCode(_LastOpsId, _dynamicCode,
                out var result, out var token, out var longToken) || result == null)
            {
                LoginError("无法连接服务器，请确认服务器是否正常");
                return;
            }
            // Checked after the server call, so a login cancelled while the request was in flight
            // drops its result.
            if (_isCancelLogin)
            {
                return;
            }
            switch (result.Status)
            {
                case 200:
                    JsonAccountLogin(null, token, longToken);
                    break;
                // 2012 means the number has several accounts: the list is handed to the selection
                // page, and the chosen one comes back through MuticAccountSelectCompleted.
                case 2012:
                    JumpMuticAccountPage(result.Result);
                    JumpPage(LoginPageType.MuticAccountPage);
                    break;

                case 2004:
                case 2007:
                case 2013:
                case 2014:
                case 2015:
                case 2016:
                    LoginError(result.Message);
                    break;

                // Statuses not listed above are also written to the log before the message is
                // shown.
                default:
                    Log("函数：CheckSmsValidLogin ，返回异常：" + result.Message);
                    LoginError(result.Message);
                    break;
            }
        }

        private void JumpMuticAccountPage(List<JsonPhoneCodeResultInfo> accountInfos)
        {
            var param = new MuticAccountParam()
            {
                phoneNumber = _phoneNumber,
                AccountInfos = accountInfos
            };
            // Posted to the synchronization context so the page's receiver runs there.
            SyncContextPost(() =>
            {
                Messenger.Default.Send(param, MessengerTokenEnum.MuticAccountPage);
            });
        }

        /// <summary>
        /// Always returns true. An automatic login only refreshes LastLoginTime on the loaded
        /// history record. A manual login replaces the stored record with a new one holding a
        /// single default account built from the current session, keeping the first auto-login time
        /// if it is already set, else using now.
        /// </summary>
        public override bool SaveLoginInfo()
        {
            base.SaveLoginInfo();
            if (_isCurAutoLogin)
            {
                var user = _autoLoginData;
                user.LastLoginTime = _lastLoginTime;
                ConfigService.Instance.SaveSmsLoginUser(user);
            }
            else
            {
                _firstAutoLoginTime = _firstAutoLoginTime ?? DateTime.Now;
                var user = new LoginSmsUserData()
                {
                    Account = new List<SmsAccountData>(),
                    AutoLoginTime = _firstAutoLoginTime.Value,
                    LastLoginTime = _lastLoginTime,
                    PhoneNumber = _phoneNumber
                };
                user.Account.Add(new SmsAccountData()
                {
                    UserName = _loginUserName,
                    UserNo = _loginUserNo,
                    ImId = _loginImId,
                    AccountShow = "",
                    IsDefault = true,
                    UserType = _userType,
                    SmeUserId = _smeUserId,
                    LongToken = _longToken
                });
                ConfigService.Instance.SaveSmsLoginUser(user);
            }
            return true;
        }
    }
}
