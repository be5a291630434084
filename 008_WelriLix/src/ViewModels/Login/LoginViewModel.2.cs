/*
 * Drives the login window. On load it reads the saved server address; if none can be read it opens
 * the server settings page, and otherwise it notifies listeners of the address, loads the
 * background picture and opens a login page. The account, SMS and scan-code login models share one
 * list. LoadPage picks the model whose login way matches, remembers it as the current model and
 * switches PageType to its page. Later events such as login results, timeouts, cancel, save and
 * page jumps arrive through the default Messenger under tokens, and each is passed to the current
 * login model.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using System.Windows.Input;
using WelriLix.PlainObject.Login;
using System.IO;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix;
using WelriLix.Services;
using WelriLix.Services.IService;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Main;
using WelriLix.proxys;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// 登录窗体ViewModel
    /// </summary>
    public class LoginViewModel : CommonModelBase
    {
        /// <summary>
        /// 服务器地址设置控制器相关
        /// </summary>
        private ServerAddressSetControlModel _serverAddressSetControlModel;

        /// <summary>
        /// 账号登录模块
        /// </summary>
        private AccountLoginControlModel _accountLoginControlModel;

        /// <summary>
        /// 短信登录模块
        /// </summary>
        private SmsLoginControlModel _smsLoginControlModel;

        /// <summary>
        /// 登录中模块
        /// </summary>
        private LoginingControlModel _loginingControlModel;

        /// <summary>
        /// 扫码登录模块
        /// </summary>
        public ScanCodeLoginControlModel ScanCodeLoginControlModel
        {
            // The property initializer runs before any constructor body, so this model already
            // exists when Initialize puts it into _loginModels alongside the other two.
            get;
        } = new ScanCodeLoginControlModel();

        /// <summary>
        /// 多账号登录
        /// </summary>
        private MuticAccountControlModel _muticAccountControlModel;

        /// <summary>
        /// 多账号登录模块
        /// </summary>
        public MuticAccountControlModel MuticAccountControlModel
        {
            get { return _muticAccountControlModel; }
            // MvvmLight's Set stores the value and raises PropertyChanged only when the new value
            // differs from the old one.
            set { Set(() => MuticAccountControlModel, ref _muticAccountControlModel, value); }
        }

        /// <summary>
        /// 登录进度等待条模块
        /// </summary>
        public LoginingControlModel LoginingControlModel
        {
            get { return _loginingControlModel; }
            set { Set(() => LoginingControlModel, ref _loginingControlModel, value); }
        }

        /// <summary>
        /// 页面显示类型(账号登录、服务器设置、短信登录)
        /// </summary>
        private LoginPageType _pageType;

        /// <summary>
        /// 页面显示类型(账号登录、服务器设置、短信登录)
        /// </summary>
        public LoginPageType PageType
        {
            get { return _pageType; }
            // Because Set skips equal values, assigning the page that is already shown sends no
            // notification to the view.
            set { Set(() => PageType, ref _pageType, value); }
        }

        /// <summary>
        /// 设置登录服务器地址控制器
        /// </summary>
        public ServerAddressSetControlModel ServerAddressSetControlModel
        {
            get { return _serverAddressSetControlModel; }
            set { Set(() => ServerAddressSetControlModel, ref _serverAddressSetControlModel, value); }
        }

        /// <summary>
        /// 短信登录模块
        /// </summary>
        public SmsLoginControlModel SmsLoginControlModel
        {
            get { return _smsLoginControlModel; }
            set { Set(() => SmsLoginControlModel, ref _smsLoginControlModel, value); }
        }

        /// <summary>
        /// 账号登录模块
        /// </summary>
        public AccountLoginControlModel AccountLoginControlModel
        {
            get { return _accountLoginControlModel; }
            set { Set(() => AccountLoginControlModel, ref _accountLoginControlModel, value); }
        }

        /// <summary>
        /// Page加载后的事件命令
        /// </summary>
        public ICommand LoadedCommand { get; set; }

        #region 背景图片

        /// <summary>
        /// Starts true so the built-in picture shows until GetLoginBackgroundImage loads a custom
        /// one.
        /// </summary>
        private bool isShowInitImage = true;

        public bool IsShowInitImage
        {
            get { return isShowInitImage; }
            set
            {
                // Unlike the Set-based properties, this raises PropertyChanged on every
                // assignment, even when the value is unchanged.
                isShowInitImage = value;
                this.RaisePropertyChanged(() => IsShowInitImage);
            }
        }

        private bool isShowNewImage;

        public bool IsShowNewImage
        {
            get { return isShowNewImage; }
            set
            {
                isShowNewImage = value;
                this.RaisePropertyChanged(() => IsShowNewImage);
            }
        }

        private System.Windows.Media.Imaging.BitmapFrame bitmapInitImage;

        public System.Windows.Media.Imaging.BitmapFrame BitmapNewImage
        {
            get { return bitmapInitImage; }
            set
            {
                bitmapInitImage = value;
                this.RaisePropertyChanged(() => BitmapNewImage);
            }
        }

        #endregion

        private string ImageFileUrl;
        #region 初始化方法

        /// <summary>
        /// 初始化数据
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            //服务器登录信息模块
            _serverAddressSetControlModel = new ServerAddressSetControlModel();
            // When the settings page finishes, control comes back through this handler. It either
            // returns to a login page or applies a new address.
            _serverAddressSetControlModel.ServerAddressSetCompleted += ServerAddressSetControlModelOnServerAddressSetCompleted;
            //给账号登录设置界面赋值上下文
            _accountLoginControlModel = new AccountLoginControlModel();
            // Gives the account login model a reference back to this view model.
            _accountLoginControlModel.Parent = this;

            //短信登录界面控制器
            _smsLoginControlModel = new SmsLoginControlModel();
            _loginingControlModel = new LoginingControlModel();
            _muticAccountControlModel = new MuticAccountControlModel();
            // LoadPage searches this list by each model's GetLoginWay. Only these three models can
            // become the current login model.
            _loginModels = new List<LoginTypeBaseModel>
            {
                AccountLoginControlModel,
                this.SmsLoginControlModel,
                this.ScanCodeLoginControlModel
            };
            // Each of the three login models runs InitUpdateInfo once, here, before any page is
            // loaded.
            _loginModels.ForEach(c => c.InitUpdateInfo());
            //初始化获取本地更新信息方法
            DrarerenNewUpdateHelper.Instance.SetConfigDataFun(_serverAddressSetControlModel.GetTodayCancelUpdtae,
                _serverAddressSetControlModel.SetTodayCancelUpdate);
        }

        /// <summary>
        /// 获取登录背景图片
        /// </summary>
        public void GetLoginBackgroundImage(bool isSetAddress = false)
        {
            var backService = SimpleIoc.Default.GetInstance<ILoginBackgroundService>();
            var filePath = backService.GetLoginBackgroundPath();
            // When the file is absent, nothing changes: the image flags and BitmapNewImage keep
            // their previous values, which at start means the built-in picture.
            if (File.Exists(filePath))
            {
                try
                {
                    // Loads the file as a bitmap, converts it to a BitmapSource and wraps it in a
                    // BitmapFrame. A failure at any step leaves BitmapNewImage null.
                    BitmapNewImage =
                        System.Windows.Media.Imaging.BitmapFrame.Create(
                            ImageConvert.BitmapToBitmapSource(ImageConvert.GetBitmap(filePath)));
                }
                catch (Exception)
                {
                    BitmapNewImage = null;
                }

                // The two flags always end up opposite, so exactly one picture is visible. A
                // failed load shows the built-in picture again.
                this.IsShowNewImage = this.BitmapNewImage != null;
                this.IsShowInitImage = !this.IsShowNewImage;
            }
        }

        /// <summary>
        /// 绑定事件方法
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // The view binds this command to its Loaded event, which runs the startup sequence in
            // Loaded.
            LoadedCommand = new RelayCommand(Loaded);
        }

        /// <summary>
        /// 注册事件方法
        /// </summary>
        protected override void RegisterMessenger()
        {
            // Each registration pairs a message type with a token, so a handler only receives
            // messages sent with the same type and token. Three handlers take bool and two take
            // LoginWay, and only the token keeps them apart.
            base.RegisterMessenger();
            //改变登录方式
            Messenger.Default.Register<LoginWay>(this, MessengerTokenEnum.ChangeLoginWay, ChangeLoginWay);
            //更新地址信息
            Messenger.Default.Register<LoginWay>(this, MessengerTokenEnum.BackUpdateServerAddress, UpdateServerAddress);
            //登录信息反馈
            Messenger.Default.Register<UserLoginEventArgs>(this, MessengerTokenEnum.ReceiveLoginMessage, UserLoginStatusChange);
            //程序跳转信息
            Messenger.Default.Register<LoginPageType>(this, MessengerTokenEnum.JumpLoginPage, JumpPage);
            //用户登录超时
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.LoginReadTimeOut, LoginReadTimeOut);
            //离开界面触发保存账户和密码设置
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.SaveAccountAndPassword, SaveUserInfo);
            //登录取消
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.CancelLogin, CancelLogin);
        }

        #endregion

        #region 事件

        /// <summary>
        /// 窗体加载完事件
        /// </summary>
        private void Loaded()
        {
            //1.获取已经保存的地址信息；如果为空，跳转获取地址信息界面
            var isSuccess = _serverAddressSetControlModel.Init();
            // Init failing means no usable saved address. The settings page opens with no
            // preferred login way, and the remaining startup steps are skipped.
            if (!isSuccess)
            {
                LoadServerSetPage(null);
                return;
            }
            //2.获取当前选择的地址信息，并通知无法登录其他登录页面初始化
            var addressInfo = _serverAddressSetControlModel.GetCurrentAddressInfo();
            _serverAddressSetControlModel.RefreshLoginRuleBack(addressInfo.Address);//初始化后请求接口异步更新
            // This must come before LoadLoginWayAuto so that DataService and the listeners already
            // hold the address when a login page, possibly auto-starting, is loaded.
            NoticeServerAddressToLogin(addressInfo);
            //3.获取登录背景图片
            GetLoginBackgroundImage();
            //4.初始化登录信息
            var loginWay = LocalSettingProxy.GetInstance().LastLoginWay;
            var isAutoStart = LocalSettingProxy.GetInstance().IsAutoLogin;
            // With auto-login on, the last used way is tried first. Otherwise, or if that way is
            // null or not allowed, the server's rules choose the page.
            LoadLoginWayAuto(addressInfo, loginWay, isAutoStart);
        }

        /// <summary>
        /// 将选择的服务器信息通知
        /// </summary>
        /// <param name="addressInfo"></param>
        private void NoticeServerAddressToLogin(ServerAddressInfo addressInfo)
        {
            // DataService is pointed at the new address before the message goes out, so listeners
            // reacting to it already see the updated service.
            DataService.Instance.Init(addressInfo.Address);
            Messenger.Default.Send(addressInfo, MessengerTokenEnum.UpdateLoginServerAddress);
        }

        /// <summary>
        /// 加载服务器设置界面
        /// </summary>
        /// <param name="loginWay"></param>
        private void LoadServerSetPage(LoginWay? loginWay)
        {
            // The login way is handed to the settings model and returned through the completion
            // event. From Loaded it is null, so cancelling settings keeps the settings page shown,
            // because LoadPage ignores null.
            _serverAddressSetControlModel.Load(loginWay);
            PageType = LoginPageType.ServerSet;
        }

        /// <summary>
        /// 更新服务器地址才登录跳转
        /// </summary>
        /// <param name="loginWay"></param>
        private void UpdateServerAddress(LoginWay loginWay)
        {
            LoadServerSetPage(loginWay);
        }

        /// <summary>
        /// 登录加载
        /// </summary>
        /// <param name="loginWay"></param>
        private void LoadPage(LoginWay? loginWay, bool isAutoStart)
        {
            // A null way leaves the current page and current model unchanged.
            if (loginWay == null)
            {
                return;
            }
            var model =
                   _loginModels.FirstOrDefault(m => m.GetLoginWay() == loginWay);
            if (model == null)
            {
                // Thrown when none of the three models reports the requested way.
                throw new ArgumentOutOfRangeException("loginWay", loginWay, null);
            }
            // The current model is recorded before Load runs, so login messages arriving during
            // Load already reach this model.
            _curLoginModel = model;
            PageType = model.GetPageType();
            model.Load(isAutoStart);
        }

        /// <summary>
        /// 服务器地址设置完成，跳转下一个跳转对象
        /// </summary>
        /// <param name="isSet"></param>
        /// <param name="loginWay"></param>
        private void ServerAddressSetControlModelOnServerAddressSetCompleted(bool isSet, LoginWay? loginWay)
        {
            // Settings left without a change: the given login page is reopened without auto-login,
            // and the address is not announced again.
            if (!isSet)
            {
                LoadPage(loginWay, false);
                return;
            }
            //通知服务器地址改变
            var addressInfo = _serverAddressSetControlModel.GetCurrentAddressInfo();
            // A changed address is announced first, then a page is chosen by the new server's
            // rules, ignoring the last used way, and then its background is reloaded.
            NoticeServerAddressToLogin(addressInfo);
            //更新登录方式
            LoadLoginWay(addressInfo);
            //获取当前登录的图片信息
            GetLoginBackgroundImage(true);
        }

        /// <summary>
        /// 根据登录模式跳转页面(自动登录)
        /// </summary>
        /// <param name="addressInfo"></param>
        /// <param name="isAutoStart"></param>
        private void LoadLoginWayAuto(ServerAddressInfo addressInfo, LoginWay? loginWay, bool isAutoStart = false)
        {
            // Only an auto start tries the saved way, and it passes isAutoStart on so the chosen
            // model can start logging in by itself.
            if (isAutoStart)
            {
                if (LoadLoginWayStart(addressInfo, loginWay, true))
                {
                    return;
                }
            }
            //跳转未取得上次登录方式，强制跳转
            LoadLoginWay(addressInfo);
        }

        /// <summary>
        /// 根据登录模式跳转页面(手动跳转调用)
        /// </summary>
        /// <param name="addressInfo"></param>
        private void LoadLoginWay(ServerAddressInfo addressInfo)
        {
            // Order of choice: the server's FirstLoginWay if allowed, then scan code, then mobile,
            // then account. For example, with FirstLoginWay null, scan code not allowed and mobile
            // allowed, the mobile page opens. Account is the last resort and is loaded without
            // checking IsAllowAccount.
            if (LoadLoginWayStart(addressInfo, addressInfo.LoginRule.FirstLoginWay, false))
            {
                return;
            }
            //未获取上次登录方式，强制跳转
            if (addressInfo.LoginRule.IsAllowScanCode == true)
            {
                LoadPage(LoginWay.ScanCode, false);
                return;
            }
            if (addressInfo.LoginRule.IsAllowMobile)
            {
                LoadPage(LoginWay.Mobile, false);
                return;
            }
            LoadPage(LoginWay.Account, false);
        }

        /// <summary>
        /// 加载登录方式
        /// </summary>
        /// <param name="addressInfo"></param>
        /// <param name="loginWay"></param>
        /// <param name="isAutoStart"></param>
        /// <returns></returns>
        private bool LoadLoginWayStart(ServerAddressInfo addressInfo, LoginWay? loginWay, bool isAutoStart)
        {
            // A null way returns false so the caller falls back to its own choice.
            if (loginWay == null)
            {
                return false;
            }
            // A way is loaded only when the server rule allows it. For example, a saved Mobile way
            // with IsAllowMobile false falls to the else branch and returns false.
            if (loginWay == LoginWay.Account && addressInfo.LoginRule.IsAllowAccount)
            {
                LoadPage(LoginWay.Account, isAutoStart);
            }
            else if (loginWay == LoginWay.Mobile && addressInfo.LoginRule.IsAllowMobile)
            {
                LoadPage(LoginWay.Mobile, isAutoStart);
            }
            else if (loginWay == LoginWay.ScanCode && addressInfo.LoginRule.IsAllowScanCode == true)
            {
                LoadPage(LoginWay.ScanCode, isAutoStart);
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 改变登录方式
        /// </summary>
        /// <param name="loginWay"></param>
        private void ChangeLoginWay(LoginWay loginWay)
        {
            // A way requested by message is loaded without checking the server's rules and never
            // auto-starts.
            LoadPage(loginWay, false);
        }

        /// <summary>
        /// 当前登录页面
        /// </summary>
        private LoginTypeBaseModel _curLoginModel;
        /// <summary>
        /// 登录页面集合
        /// </summary>
        private List<LoginTypeBaseModel> _loginModels;

        /// <summary>
        /// 获取当前登录model
        /// </summary>
        /// <returns></returns>
        private LoginTypeBaseModel GetCurLoginModel()
        {
            // Null until LoadPage has run once. The message handlers below call methods on it, so
            // they assume a login page has already been loaded.
            return _curLoginModel;
        }


        /// <summary>
        /// 用户登录状态改变
        /// </summary>
        /// <param name="e"></param>
        private void UserLoginStatusChange(UserLoginEventArgs e)
        {
            var curLoginModel = GetCurLoginModel();
            // Statuses not listed here leave the current model untouched.
            switch (e.Status)
            {
                case UserLoginStatus.UserNameOrPasswordError:
                    string errorMsg = "用户名或密码错误，请重新输入";
                    // A server-supplied message replaces the default text only when the parameter
                    // is a LoginAuthErrorInfo with a non-empty ErrorMessage.
                    if (e.param is LoginAuthErrorInfo loginAuthErrorInfo
                       && !string.IsNullOrEmpty(loginAuthErrorInfo.ErrorMessage))
                    {

                        errorMsg = loginAuthErrorInfo.ErrorMessage;
                    }
                    curLoginModel.LoginError(errorMsg);
                    break;
                case UserLoginStatus.Faile:
                    curLoginModel.LoginError("登录失败，请稍后重试");
                    break;
                case UserLoginStatus.ConnectFail:
                    {
                        curLoginModel.LoginError("连接服务器失败或者超时，请稍后登录");
                        break;
                    }
                case UserLoginStatus.Success:
                    // On success the current model runs InitData rather than reporting an error.
                    curLoginModel.InitData();
                    break;
            }
        }

        /// <summary>
        /// 登录超时处理
        /// </summary>
        /// <param name="obj"></param>
        private void LoginReadTimeOut(bool obj)
        {
            // A read timeout shows the same text as a ConnectFail status.
            GetCurLoginModel().LoginError("连接服务器失败或者超时，请稍后登录");
            return;
        }

        /// <summary>
        /// 界面跳转
        /// </summary>
        /// <param name="pageType"></param>
        private void JumpPage(LoginPageType pageType)
        {
            // Changes only the displayed page. The current login model stays the same, so later
            // login messages still go to it.
            this.PageType = pageType;
        }

        /// <summary>
        /// 保存服务器地址和用户登录信息
        /// </summary>
        /// <param name="obj"></param>
        private void SaveUserInfo(bool obj)
        {
            // The address is saved before the login details. If the address save throws, the login
            // details are not saved, and either failure is only logged.
            try
            {
                _serverAddressSetControlModel.SaveServerAddressInfo();
                GetCurLoginModel().SaveLoginInfo();
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("保存用户信息失败", ex);
            }
        }

        /// <summary>
        /// 登录接口请求取消
        /// </summary>
        /// <param name="obj"></param>
        private void CancelLogin(bool obj)
        {
            GetCurLoginModel().CancelLogin();
        }

        /// <summary>
        /// 清除数据方法
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            // Unregister(this) removes every registration of this recipient, across all the tokens
            // added in RegisterMessenger.
            Messenger.Default.Unregister(this);
        }

        #endregion
    }
}
