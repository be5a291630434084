/*
 * Drives SMS login: the phone number must match the mobile pattern before a dynamic code can be
 * requested. A request goes straight to the server until the stored per-phone request count
 * exceeds the login rule's limit, after which the captcha in ValidCodeControlModel must be passed
 * first. Each successful send starts a 60-second countdown that keeps the request button disabled.
 * At connect time, an auto-login uses the stored account; otherwise the server checks the code and
 * returns one or more accounts. One account logs in at once, and several go to the multi-account
 * page, whose choice comes back through MuticAccountSelectCompleted. SaveLoginInfo stores the
 * phone and its accounts for the next auto-login.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.MvcModel;
using WelriLix.Service;
using WelriLix.Services;
using DataService = WelriLix.Service.DataService;

namespace WelriLix.ViewModels.Login
{
    public class SmsLoginControlModel : LoginTypeBaseModel
    {
        private string _phoneNumber;
        private ValidCodeControlModel _validCodeControlModel;
        private string _dynamicCode;
        private bool _isLoginEnable;
        /// <summary>
        /// Every account the server returned for this phone, not only the one used; SaveLoginInfo
        /// writes them all back.
        /// </summary>
        private List<JsonAccountInfo> _accountInfos;
        /// <summary>
        /// The stored SMS login data used by auto-login; SaveLoginInfo saves it again with the new
        /// LastLoginTime instead of rebuilding it.
        /// </summary>
        private LoginSmsUserData _autoLoginData;
        private bool _isShowHelp;

        public bool IsShowHelp
        {
            get { return _isShowHelp; }
            set
            {
                Set(() => IsShowHelp, ref _isShowHelp, value);
            }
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

        /// <summary>
        /// Static so it can initialise the instance field below; the countdown also restores this
        /// text when it ends.
        /// </summary>
        private static string _countDownDefaultText = "获取动态码";
        private string _countDownText = _countDownDefaultText;
        public string CountDownText
        {
            get { return _countDownText; }
            set
            {
                Set(() => CountDownText, ref _countDownText, value);
            }
        }
        /// <summary>
        /// Starts enabled, before any number has been checked; the first PhoneNumberChanged
        /// recomputes it.
        /// </summary>
        private bool _isGetDynamicEnable = true;
        public bool IsGetDynamicEnable
        {
            get { return _isGetDynamicEnable; }
            set
            {
                Set(() => IsGetDynamicEnable, ref _isGetDynamicEnable, value);
            }
        }
        /// <summary>
        /// True while the countdown runs; PhoneNumberChanged then keeps the request button disabled
        /// even for a valid number.
        /// </summary>
        private bool _isCountDown;
        /// <summary>
        /// 获取验证码窗体
        /// </summary>
        public ValidCodeControlModel ValidCodeControlModel
        {
            get { return _validCodeControlModel; }
            set
            {
                Set(() => ValidCodeControlModel, ref _validCodeControlModel, value);
            }
        }
        public string PhoneNumber
        {
            get { return _phoneNumber; }
            set
            {
                Set(() => PhoneNumber, ref _phoneNumber, value);
            }
        }
        public ICommand GetSmsDynamicCodeCommand { get; set; }
        public ICommand DynamicCodeChangedCommand { get; set; }
        public ICommand GetDynamicCodeErrorCommand { get; set; }
        public ICommand PhoneNumberChangedCommand { get; set; }
        protected override void Initialize()
        {
            base.Initialize();
            // Created and subscribed here so that a captcha shown later by GetValid reports back
            // to ValidCodeControlModelOnValidCodeCompleted.
            _validCodeControlModel = new ValidCodeControlModel();
            _validCodeControlModel.ValidCodeCompleted += ValidCodeControlModelOnValidCodeCompleted;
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
            Messenger.Default.Register<MuticAccountParam>(this, MessengerTokenEnum.MuticAccountSelectCompleted, MuticAccountSelectCompleted);
        }
        public override void Load(bool isAutoStart)
        {
            // Once _isLoad is set, later calls do nothing, so stored data is applied only once.
            if (_isLoad)
            {
                return;
            }
            base.Load(isAutoStart);


            var loginData = ConfigService.Instance.GetHistoryLoginSmsUser();

            if (loginData != null)
            {
                PhoneNumber = loginData.PhoneNumber;
                // Auto-login needs both the auto-start flag and at least one stored account; with
                // no stored data at all, auto-start is switched off.
                if ((loginData.Account != null && loginData.Account.Any()) && isAutoStart)
                {
                    // Only the account flagged IsDefault is used, which SaveLoginInfo set for the
                    // last account that logged in.
                    var account = loginData.Account.FirstOrDefault(m => m.IsDefault);
                    if (account != null && !string.IsNullOrEmpty(account.UserNo))
                    {
                        // This flag later makes ConnectOpenfire skip the server code check and log
                        // in with the account fields copied below.
                        _isCurAutoLogin = true;
                        _autoLoginData = loginData;
                        _firstAutoLoginTime = loginData.AutoLoginTime;
                        ShowLoginingText("正在登录请稍后...", true);
                        _loginUserName = account.UserName;
                        _loginUserNo = account.UserNo;
                        _loginPassword = account.Password;
                        _userType = account.UserType;
                        _smeUserId = account.SmeUserId;
                        AlterLogWriteAddress(loginData.PhoneNumber);
                        CheckUpdate(true);
                    }
                    else
                    {
                        // A stored list with no usable default account cancels auto-start.
                        IsAutoStart = false;
                    }
                }
            }
            else
            {
                IsAutoStart = false;
            }
        }
        private void GetSmsDynamicCode()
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
            // The count rises by one after each successful send and is cleared after a login is
            // saved. With a limit of 3, a count of 3 still sends directly, while a count of 4
            // shows the captcha first.
            int count = ConfigService.Instance.GetValidCodeCount(phoneNumber);
            int showValidCodeNumber = _loginRule.ShowValidateCodeNumber;
            if (count > showValidCodeNumber)
            {
                GetValid();
            }
            else
            {
                SendValidToServer(phoneNumber);
            }
        }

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
        /// <summary>
        /// 验证手机号是否合法
        /// </summary>
        /// <param name="phoneNumber"></param>
        /// <returns></returns>
        private bool CheckPhoneNumberValid(string phoneNumber)
        {
            // Eleven digits with no spaces: a 1, then a digit from 3 to 9, then nine more digits;
            // "13900000000" matches, while "12900000000" and a 10-digit number do not, which is
            // why callers trim first.
            var regex = @"^1[3-9]\d{9}$";
            return Regex.IsMatch(phoneNumber, regex);

        }


        /// <summary>
        /// 倒计时
        /// </summary>
        private void StartCountDown()
        {
            // The flag is set before PhoneNumberChanged, so the button is disabled as soon as the
            // countdown begins.
            _isCountDown = true;
            PhoneNumberChanged();
            Task.Factory.StartNew(() =>
            {
                // Sixty ticks of one second each, from "59s重发" down to "0s重发", all set from this
                // background task.
                for (int i = 59; i >= 0; i--)
                {
                    CountDownText = string.Format("{0}s重发", i);
                    System.Threading.Thread.Sleep(1000);
                }
                // Restores the default text and clears the flag, then recomputes whether the
                // button is enabled for the current number.
                CountDownText = _countDownDefaultText;
                _isCountDown = false;
                PhoneNumberChanged();
            });
        }

        /// <summary>
        /// 向后台发送获取动态码请求
        /// </summary>
        private void SendValidToServer(string phoneNumber)
        {
            // The loading indicator covers the server call and is cleared in the continuation,
            // whatever the result.
            LoadingText = "发送验证码...";
            IsShowLoading = true;
            Task.Factory.StartNew(() =>
            {
                return WelriLix.Service.DataService.Instance.GetVaildCode(phoneNumber);
            }).ContinueWith(task =>
            {
                IsShowLoading = false;

                var ret = task.Result;
                // A null reply, a non-zero status or missing result, and a non-"0" errcode each
                // show a different error; only the last branch counts the request and starts the
                // countdown.
                if (ret == null)
                {
                    ShowErrorHint("发送失败");
                }
                else if (ret.Status != 0 || ret.Result == null)
                {
                    ShowErrorHint(ret.Message);
                    return;
                }
                else if (ret.Result.Errcode != "0")
                {
                    ShowErrorHint(ret.Result.Errmsg);
                    return;
                }
                else
                {
                    if (!IsShowHelp)
                    {
                        IsShowHelp = true;
                    }
                    ShowSuccessHint("短信动态码已发送，请注意看手机");
                    // Counted only after the server accepted the request, so failed attempts do
                    // not bring the captcha closer.
                    ConfigService.Instance.AddValidCodeCount(phoneNumber, 1);
                    StartCountDown();
                    //倒计时
                }
            });
        }

        private void GetValid()
        {
            // Shows the captcha; the send resumes in ValidCodeControlModelOnValidCodeCompleted
            // once it is passed.
            _validCodeControlModel.GetValidCode();
        }

        private void ValidCodeControlModelOnValidCodeCompleted(bool isCompleted)
        {
            // A cancelled captcha sends nothing.
            if (!isCompleted) return;
            SendValidToServer(_phoneNumber);
        }

        /// <summary>
        /// Checks the phone, its format and a non-empty code in that order, stopping at the first
        /// failure. The code is trimmed before base.Login, so the server check later receives it
        /// without spaces.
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
            _dynamicCode = _dynamicCode.Trim();
            base.Login();
            AlterLogWriteAddress(phoneNumber);
            ShowLoginingText("正在登录请稍后...", true);
            // False here, where the auto-login path in Load passes true.
            CheckUpdate(false);
        }

        protected override void SetCanChangeLoginWay(LoginRule loginRule)
        {
            // The loginRule argument is not read; switching is possible when account login or
            // scan-code login is allowed.
            CanChangeLoginWay = CanAccountLogin || CanScanCodeLogin;
        }

        /// <summary>
        /// 跳转到多账户动态码登录页面
        /// </summary>
        /// <param name="accountInfos"></param>
        private void JumpMuticAccountPage(List<JsonAccountInfo> accountInfos)
        {
            var param = new MuticAccountParam()
            {
                phoneNumber = _phoneNumber,
                AccountInfos = accountInfos
            };
            // The message is posted to the synchronization context, since this runs during the
            // login check rather than on it.
            SyncContextPost(() =>
            {
                Messenger.Default.Send(param, MessengerTokenEnum.JumpMuticPage);
            });

        }


        private void MuticAccountSelectCompleted(MuticAccountParam param)
        {
            // A selection moves to the logging-in page and logs in with that account; a cancel
            // clears the error and returns to the SMS page.
            if (param.IsSelect)
            {
                JumpPage(LoginPageType.Logining);
                JsonAccountLogin(param.SelectAccount);
            }
            else
            {
                ClearErrorHint();
                JumpPage(GetPageType());
            }
        }
        private void JsonAccountLogin(JsonAccountInfo account)
        {
            // A null account does nothing and leaves the login page where it is.
            if (account == null)
            {
                return;
            }
            // The account fields are set and LoginOpenfire is posted to the synchronization
            // context, while the password check below starts on a separate task; neither waits for
            // the other.
            SyncContextPost(() =>
            {
                _loginUserName = account.Account;
                _loginUserNo = account.UserId;
                _loginPassword = account.Password;
                _userType = account.UserType;
                _smeUserId = account.SmeUserId;
                LoginOpenfire();
            });
            Task.Factory.StartNew(() =>
            {
                DataService.Instance.ValidAutoLoginPwd(account.Account, account.Password, LoginWay.Sms, WelriLix.mvc.Common.Update.UpdateHelper.ShowVersion, false);
            });

        }
        /// <summary>
        /// 动态码改变处理
        /// </summary>
        private void DynamicCodeChanged()
        {
            // Login is enabled only while the code has some non-blank character.
            IsLoginEnable = !string.IsNullOrWhiteSpace(_dynamicCode);
        }
        /// <summary>
        /// 获取动态码异常处理
        /// </summary>
        private void GetDynamicCodeError()
        {

        }

        public override LoginWay GetLoginWay()
        {
            return LoginWay.Sms;
        }

        public override LoginPageType GetPageType()
        {
            return LoginPageType.SmsLogin;
        }

        protected override void ConnectOpenfire()
        {
            // On auto-login the account fields were already filled in Load, so the SMS code is not
            // checked again.
            if (_isCurAutoLogin)
            {
                LoginOpenfire();
            }
            else
            {
                CheckSmsValidLogin();
            }
        }

        private void CheckSmsValidLogin()
        {
            JsonPhoneCodeInfo temp;
            // A failed call or a null reply is reported as the server being unreachable.
            if (!WelriLix.Service.DataService.Instance.CheckValidCode(_phoneNumber, _dynamicCode, out temp) || temp==null)
            {
                LoginError("无法连接服务器，请确认服务器是否正常");
                return;
            }
            // Checked after the server call, so a cancel made while waiting stops here without
            // showing an error.
            if (_isCancelLogin)
            {
                return;
            }
            if (temp.Status == 1 || temp.Result == null )
            {
                LoginError("登录失败，" + temp.Message);
                return;
            }
            // A non-"0" errcode or an empty account list fails the login even when the status
            // passed.
            if (temp.Result.Errcode != "0" || temp.Result.AccountList==null || !temp.Result.AccountList.Any())
            {
                LoginError("登录失败，" + temp.Result.Errmsg);
                return;
            }
            // Kept for SaveLoginInfo, which stores every account for this phone.
            _accountInfos = temp.Result.AccountList;
            if (temp.Result.AccountList.Count == 1)
            {
                var accountInfo = temp.Result.AccountList.First();
                JsonAccountLogin(accountInfo);
                return;
            }
            //将多账户通过消息传递给多账户选择登录页面
            JumpMuticAccountPage(temp.Result.AccountList);
            // The page switch happens now, while the account list reaches the page through the
            // posted message.
            JumpPage(LoginPageType.MuticAccountSelect);
        }

        public override bool SaveLoginInfo()
        {
            base.SaveLoginInfo();
            // A completed login clears the request count, so the next code request for this phone
            // goes out without the captcha.
            ConfigService.Instance.ClearValidCodeCount(_phoneNumber);
            if (_isCurAutoLogin)
            {
                var loginData = _autoLoginData;
                loginData.LastLoginTime = _lastLoginTime;
                ConfigService.Instance.SaveSmsLoginUser(loginData);
            }
            else
            {
                // Rebuilt from every returned account; only the one whose UserId equals
                // _loginUserNo is marked IsDefault, which the next auto-login picks. Each account
                // gets the UserType and SmeUserId of the account that logged in.
                var loginData = new LoginSmsUserData()
                {
                    Account = new List<SmsAccountData>(),
                    AutoLoginTime = _firstAutoLoginTime.Value,
                    LastLoginTime = _lastLoginTime,
                    PhoneNumber = _phoneNumber
                };
                foreach (var accountInfo in _accountInfos)
                {
                    loginData.Account.Add(new SmsAccountData()
                    {
                        Password = accountInfo.Password,
                        UserName = accountInfo.Account,
                        UserNo = accountInfo.UserId,
                        AccountShow = accountInfo.AccountShow,
                        IsDefault = accountInfo.UserId == _loginUserNo,
                        UserType = _userType,
                        SmeUserId = _smeUserId
                    });
                }
                ConfigService.Instance.SaveSmsLoginUser(loginData);
            }
            return true;
        }
    }
}
