/*
 * Abstract base view model for the login pages; it carries one login attempt from server lookup to
 * the main window. The server address and login rule arrive by messenger and decide which login
 * ways the page offers. CheckUpdate runs a background chain: it fetches the company info, runs
 * update detection, optionally rechecks the stored password, sets the Openfire address and hands
 * off to the derived ConnectOpenfire. After connecting, InitData fetches the user's initial data,
 * checks the auto-login period, and LoginSuccess sets up local data, services and the main window.
 * Failures go through LoginError, and _isCancelLogin, which CancelLogin sets, silences later
 * steps.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using CommonServiceLocator;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Input;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Login;
using WelriLix.ctrol;
using WelriLix.DataAccess.XMPP;
using WelriLix.facd;
using WelriLix.mvc.Common.Header;
using WelriLix.mvc.Common.Update;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.XMPP;
using WelriLix.proxys;
using WelriLix.Service;
using WelriLix.Services;
using DataService = WelriLix.Service.DataService;
using WelriLix.ViewModels.Common;
using log4net.Appender;
using log4net;
using AlreRa;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    /// 登录类型的基础Model
    /// </summary>
    public abstract partial class LoginTypeBaseModel : CommonModelBase
    {
        /// <summary>
        /// 服务器地址
        /// </summary>
        private string _address;

        /// <summary>
        /// 设置页面数据
        /// </summary>
        protected bool _isLoad;

        //公司自定义登录规则
        protected LoginRule _loginRule;

        //自动登录
        private bool _isAutoStart;
        /// <summary>
        /// Stored by CheckUpdate and read later by CheckUpdateCompleted: when true, the saved
        /// password is validated against the server before connecting.
        /// </summary>
        private bool _isAutoLogining;

        //企业信息
        protected CompanyCodeInfo _companyCodeInfo;

        //登录的用户名
        protected string _loginUserName;

        //登录的号码
        protected string _loginUserNo;

        //登录密码
        protected string _loginPassword;

        //当前登陆类型
        protected bool _isCurAutoLogin;

        //首次进行自动登陆时间
        protected DateTime? _firstAutoLoginTime;

        //最后登陆时间
        protected DateTime _lastLoginTime;

        //是否取消登录
        protected bool _isCancelLogin;

        //登陆获取到的用户序号，修改密码后台需要传参
        protected string _smeUserId;

        //用户类型信息（用户角色）
        protected int _userType;

        #region 基础数据绑定

        /// <summary>
        /// 扫码登录
        /// </summary>
        private bool _canScanCodeLogin;
        /// <summary>
        /// Set from the login rule in SetCanChangeLoginWayBase; Set raises PropertyChanged only
        /// when the value actually changes.
        /// </summary>
        public bool CanScanCodeLogin
        {
            get { return _canScanCodeLogin; }
            set { this.Set(() => CanScanCodeLogin, ref this._canScanCodeLogin, value); }
        }

        /// <summary>
        /// 手机验证码登录
        /// </summary>
        private bool _canSmsLogin;
        public bool CanSmsLogin
        {
            get { return _canSmsLogin; }
            set { this.Set(() => CanSmsLogin, ref this._canSmsLogin, value); }
        }

        /// <summary>
        /// 帐号登录
        /// </summary>
        private bool _canAccountLogin;
        public bool CanAccountLogin
        {
            get { return _canAccountLogin; }
            set { this.Set(() => CanAccountLogin, ref this._canAccountLogin, value); }
        }

        /// <summary>
        /// 允许登录方式的切换
        /// </summary>
        private bool _canChangeLoginWay;
        public bool CanChangeLoginWay
        {
            get { return _canChangeLoginWay; }
            // Uses the property name as a string rather than an expression; the notification
            // raised is the same.
            set { this.Set("CanChangeLoginWay", ref _canChangeLoginWay, value); }
        }

        /// <summary>
        /// 自动登录Bool属性
        /// </summary>
        public bool IsAutoStart
        {
            get { return _isAutoStart; }
            set { this.Set("IsAutoStart", ref this._isAutoStart, value); }
        }

        /// <summary>
        /// 服务器地址
        /// </summary>
        public string Address
        {
            get { return _address; }
            set { this.Set("Address", ref this._address, value); }
        }

        #endregion

        #region

        public ICommand UpdateServerAddressCommand { get; set; }

        public ICommand ChangeLoginWayCommand { get; set; }

        public ICommand LoginCommand { get; set; }

        #endregion

        /// <summary>
        /// The commands exist only after this runs, so the command properties stay null until then.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            UpdateServerAddressCommand = new RelayCommand(UpdateServerAddress);
            // Typed command: the binding's CommandParameter must be a LoginWay value.
            ChangeLoginWayCommand = new RelayCommand<LoginWay>(ChangeLoginWay);
            LoginCommand = new RelayCommand(this.Login);
        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // Only ServerAddressInfo messages sent with the ServerAddressLoad token reach
            // ServerAddressLoad.
            Messenger.Default.Register<ServerAddressInfo>(this, MessengerTokenEnum.ServerAddressLoad, ServerAddressLoad);
        }

        /// <summary>
        /// 登陆具体行为
        /// </summary>
        protected virtual void Login()
        {
            // Each new attempt starts as manual and uncancelled; with _isCurAutoLogin false,
            // CheckIsAutoLoginTimeout records this login's time instead of checking expiry.
            _isCurAutoLogin = false;
            _isCancelLogin = false;
        }

        #region 获取登录所需信息

        /// <summary>
        /// 获取服务器地址
        /// </summary>
        private void ServerAddressLoad(ServerAddressInfo addressInfo)
        {
            Address = addressInfo.Address;
            _loginRule = addressInfo.LoginRule;

            // Address and rule are stored first, so the derived SetCanChangeLoginWay can already
            // read _loginRule.
            SetCanChangeLoginWayBase(_loginRule);
        }

        protected abstract void SetCanChangeLoginWay(LoginRule loginRule);

        private void SetCanChangeLoginWayBase(LoginRule loginRule)
        {
            CanAccountLogin = loginRule.IsAllowAccount;
            // The comparison with true means that, if the property is nullable, a null value
            // counts as not allowed.
            CanScanCodeLogin = loginRule.IsAllowScanCode == true;
            CanSmsLogin = loginRule.IsAllowMobile;

            // The three base flags are already set when the derived hook runs, so it can combine
            // them.
            SetCanChangeLoginWay(loginRule);
        }

        #endregion

        /// <summary>
        /// 切换登陆方式
        /// </summary>
        /// <param name="loginWay"></param>
        protected virtual void ChangeLoginWay(LoginWay loginWay)
        {
            // Only broadcasts the chosen way; the switch itself happens in whatever handles the
            // ChangeLoginWay token.
            Messenger.Default.Send(loginWay, MessengerTokenEnum.ChangeLoginWay);
        }

        /// <summary>
        /// 获取登录方式
        /// </summary>
        public abstract LoginWay GetLoginWay();

        /// <summary>
        /// 切换服务器地址
        /// </summary>
        protected virtual void UpdateServerAddress()
        {
            // The current page's way is sent so the receiver knows which login page asked for the
            // address change.
            var way = GetLoginWay();
            Messenger.Default.Send(way, MessengerTokenEnum.UpdateServerAddress);
        }

        #region 页面初始化

        /// <summary>
        /// 每个登录页面的特有初始化
        /// </summary>
        public virtual void Load(bool isAutoStart)
        {
            // Marks the page data as loaded and pushes the auto-start flag to the binding.
            _isLoad = true;
            IsAutoStart = isAutoStart;
        }

        /// <summary>
        /// 页面跳转
        /// </summary>
        /// <param name="pageType"></param>
        protected void JumpPage(LoginPageType pageType)
        {
            Messenger.Default.Send(pageType, MessengerTokenEnum.JumpPage);
        }
        #endregion

        #region 登录验证

        /// <summary>
        /// 检查是否有最新版本需要进行更新操作
        /// </summary>
        protected void CheckUpdate(bool isAutoLogining)
        {
            // Kept in a field because CheckUpdateCompleted runs later, on the background path, and
            // needs it.
            _isAutoLogining = isAutoLogining;
            // The server calls run on a thread-pool task, so the hints and page jumps below are
            // raised from that thread.
            Task.Factory.StartNew(() =>
            {
                var companyCodeInfo = DataService.Instance.GetCompanyCodeInfo();
                // With no response or no inner company info, the attempt ends: a hint is shown and
                // CheckUpdateCompleted(false) jumps back to the login page.
                if (companyCodeInfo == null || companyCodeInfo.CompanyCodeInfo == null)
                {
                    ShowErrorHint("连接服务器失败或者超时，请稍后登录。");
                    CheckUpdateCompleted(false);
                    return;
                }
                // Stored for the later steps: GetUpdate reads CompanyVersion, SetOpenfireAddress
                // and LoginOpenfire read the rest.
                _companyCodeInfo = companyCodeInfo.CompanyCodeInfo;
                string centerAddress = _companyCodeInfo.CenterAddress;
                GetUpdate(centerAddress);
            });
        }

        /// <summary>
        /// 将不同的版本更新信息放到跳转页面中
        /// </summary>
        private void GetUpdate(string centerAddress)
        {
            // A new helper is created for each check, and its handlers are attached before the
            // call so the result comes back through UpdateDetectionCompleted.
            UpdateDetection.UpdateDetectionHelper updateDetectionHelper = new UpdateDetection.UpdateDetectionHelper();
            updateDetectionHelper.IsFromCenterUpdate = true;
            updateDetectionHelper.UpdateDetectionCompleted += HelperOnUpdateDetectionCompleted;
            updateDetectionHelper.UpdateDetectionHint += HelperOnUpdateDetectionHint;
            updateDetectionHelper.GetDependProVersionCode(DataService.Instance.ServerUrl, _companyCodeInfo.CompanyVersion, centerAddress, true);
        }

        private void HelperOnUpdateDetectionHint(Type type, string msg)
        {
            LogHelper.WriteLog(type, msg);
        }

        /// <summary>
        /// 返回检查更新结果
        /// </summary>
        private void HelperOnUpdateDetectionCompleted(object sender, UpdateDetection.Model.UpdateArgs e)
        {
            // A sender of any other type is ignored, and then the login chain does not continue.
            UpdateDetection.UpdateDetectionHelper helper = sender as UpdateDetection.UpdateDetectionHelper;
            if (helper == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {
                LogHelper.WriteLog("更新中出现的问题：" + e.ErrorMessage);
            }
            // The process ends with exit code 0, so the return below is never reached.
            if (e.IsExit)
            {
                Environment.Exit(0);
                return;
            }
            // On IsRun the version and product code are kept on UpdateHelper; ShowVersion is later
            // sent by AutoLoginPwdValid.
            if (e.IsRun)
            {
                UpdateHelper.ShowVersion = helper.ProduceVersion;
                UpdateHelper.ProductCode = helper.ProductCode;
            }
            else
            {
                // A null status message is shown as an empty hint.
                ShowErrorHint(e.StatusMessage ?? string.Empty);
            }
            // Both outcomes continue in CheckUpdateCompleted: true goes on to connect, false
            // returns to the login page.
            CheckUpdateCompleted(e.IsRun);
        }

        /// <summary>
        /// 检查更新完成后的操作
        /// </summary>
        private void CheckUpdateCompleted(bool isLogin)
        {
            if (isLogin)
            {
                if (_isAutoLogining)
                {
                    // ValidPassword has already shown the error or the password dialog on failure,
                    // so this only stops the chain.
                    if (!AutoLoginPwdValid())
                    {
                        return;
                    }
                }
                // The page the user returns to comes from the derived GetPageType.
                if (!SetOpenfireAddress())
                {
                    ShowErrorHint("连接服务器失败!");
                    JumpPage(GetPageType());
                    return;
                }
                // The derived class chooses how to connect; LoginOpenfire is the shared step it
                // can use.
                ConnectOpenfire();
            }
            else
            {
                //不能登录,应该跳转到登录页面
                JumpPage(GetPageType());
            }
        }

        /// <summary>
        /// Sends the stored name, password, current way and ShowVersion; if the user cancelled
        /// while waiting, returns false without showing any error.
        /// </summary>
        public bool AutoLoginPwdValid()
        {
            var accountCheckInfo = DataService.Instance.ValidAutoLoginPwd(_loginUserName, _loginPassword, GetLoginWay(),
                                                              UpdateHelper.ShowVersion, true);
            if (_isCancelLogin)
            {
                return false;
            }
            return ValidPassword(accountCheckInfo);
        }

        protected bool ValidPassword(JsonAccountCheckInfo info)
        {
            // A null reply, a non-success status or a missing result all fail; when info is null,
            // LoginError gets a null message.
            if (info == null || info.Status != ResultType.Success || info.Result == null)
            {
                LoginError(info?.Message);
                return false;
            }
            var result = info.Result;
            // TypeCode is a plain int, so it is compared with the LoginValidType values cast to
            // int.
            switch (result.TypeCode)
            {
                case (int)LoginValidType.Success:
                    return true;
                case (int)LoginValidType.Weak:
                    // LoginError runs first, so the page is already back at login when the
                    // change-password dialog opens.
                    LoginError(string.Empty);
                    ShowUpdatePwdHint("您的密码安全风险高，请修改密码！", result.UserId, result.Password);
                    return false;
                case (int)LoginValidType.First:
                    LoginError(string.Empty);
                    ShowUpdatePwdHint("账号首次登录必须修改密码后才能进入！", result.UserId, result.Password);
                    return false;
                case (int)LoginValidType.NotUpdate:
                    LoginError(string.Empty);
                    ShowUpdatePwdHint("密码被重置后首次登录必须修改密码后才能进入！", result.UserId, result.Password);
                    return false;
                default:
                    // Any other code fails with the server's TypeDes text as the hint.
                    LoginError(result.TypeDes);
                    return false;
            }
        }

        private void ShowUpdatePwdHint(string str, string userId, string password)
        {
            // The browser step runs only when ShowDialog returns true.
            if (ShowDialog(str, "提示", "去修改"))
            {
                Task.Factory.StartNew(() =>
                {
                    // Gets a token with the userId and password from the validation result; an
                    // empty token throws so that the continuation sees a faulted task.
                    var token = new ServiceClient(DataService.Instance.ServerUrl, userId, password).Token;
                    if (string.IsNullOrEmpty(token))
                    {
                        throw new ArgumentNullException("token is null");
                    }
                    // Hands the change-password URL, which carries the token, to Process.Start,
                    // which opens it with the system's default handler.
                    System.Diagnostics.Process.Start(GetFileURL.GetUpdatePasswordUrl(DataService.Instance.ServerUrl, token, false));
                }).ContinueWith(task =>
                {
                    // Only a faulted task is handled: the exception is logged and a failure dialog
                    // is shown.
                    if (task.IsFaulted)
                    {
                        LogHelper.Error(task.Exception);
                        ShowDialog("打开修改密码页面失败", "提示", null);
                    }
                });
            }
        }

        protected virtual void LoginValidError(int result, string userId, string password)
        { 
        }

        /// <summary>
        /// Returns false when there is no company info or when any step throws; the exception is
        /// logged rather than passed on.
        /// </summary>
        protected bool SetOpenfireAddress()
        {
            try
            {
                string loginIp = string.Empty;
                int loginPort = 0;
                if (_companyCodeInfo == null)
                {
                    return false;
                }
                else if (_companyCodeInfo.IsCloud)
                {
                    // Cloud mode reads "host:port", e.g. "h:5222" gives loginIp "h" and port 5222;
                    // with no colon, addrs[1] throws and the catch returns false.
                    string[] addrs = _companyCodeInfo.LoginAddress.Split(':');
                    loginIp = addrs[0];
                    loginPort = Convert.ToInt32(addrs[1]);
                }
                else
                {
                    string ip = DataService.Instance.ServerUrl;
                    int index = ip.IndexOf("//");
                    if (index > 0)
                    {
                        ip = ip.Substring(index + 2);
                        int index1 = ip.IndexOf("/");
                        if (index1 > 0)
                        {
                            ip = ip.Substring(0, index1);
                        }
                        ip = ip.Split(':')[0];
                    }
                    loginIp = ip;
                    // In local mode the port comes from OpenFirePort, not from the URL.
                    loginPort = _companyCodeInfo.OpenFirePort;
                }

                _companyCodeInfo.LoginIp = loginIp;
                _companyCodeInfo.LoginPort = loginPort;

                _companyCodeInfo.OpenfireFilePort = GetOpenfireFileTransferPort(DataService.Instance.ServerUrl);

                // Init gets the company info only after LoginIp, LoginPort and OpenfireFilePort
                // have been filled in.
                InitXmpp().Init(_companyCodeInfo);
                return true;
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("设置openfire地址错误", ex);
            }
            return false;
        }

        private int GetOpenfireFileTransferPort(string address)
        {
            int port = 80;
            string regStr = ":(?<str>\\d+?)/";
            Match regex = Regex.Match(address, regStr);
            if (regex.Success)
            {
                // With no match the port stays 80; if the digits overflow an int, TryParse sets
                // port to 0.
                int.TryParse(regex.Groups["str"].Value, out port);
            }
            return port;
        }

        /// <summary>
        /// 初始化Xmpp服务
        /// </summary>
        /// <returns>初始化后的XmpServerProxy</returns>
        private proxys.XMPPServerProxy InitXmpp()
        {
            //初始化
            var proxy = AppFacde.GetInstance().GetProxy("XMPPServerProxy") as proxys.XMPPServerProxy;
            // If no proxy is registered under that name, the singleton is registered under its own
            // Key so later lookups find it.
            if (proxy == null)
            {
                proxy = proxys.XMPPServerProxy.Instance;
                AppFacde.GetInstance().RegistProxy(proxy.Key, proxy);
            }
            return proxy;

        }

        public virtual void LoginError(string errorMsg)
        {
            // Auto-login is switched off even for a cancelled attempt, before the cancel check.
            LocalSettingProxy.GetInstance().IsAutoLogin = false;
            if (_isCancelLogin)
            {
                return;
            }
            // Logs out any open XMPP session, then shows the message and returns to the derived
            // class's login page.
            XMPPServerProxy.Instance.LoginOut();
            ShowErrorHint(errorMsg);
            JumpPage(GetPageType());
        }

        #endregion

        #region 登陆后初始化

        protected void ShowLoginingText(string text, bool isCanCancel)
        {
            LoginngTextShowParam param = new LoginngTextShowParam()
            {
                Text = text,
                IsCanCancel = isCanCancel
            };
            // The text goes out before the jump, so the Logining page can show it as it appears.
            Messenger.Default.Send(param, MessengerTokenEnum.ShowLoginingText);
            JumpPage(LoginPageType.Logining);
        }

        public void LoginSuccess(UserInitDataModel initModel)
        {
            // A cancelled attempt does nothing here, not even logging out.
            if (_isCancelLogin)
            {
                return;
            }
            UserData userData = new UserData()
            {
                LoginName = _loginUserName,
                UserName = _loginUserNo,
                PassWord = _loginPassword
            };
            XMPPServerProxy.Instance.InitUser(userData);
            MyXmppObject.Userdirectorypath = LoginUserHelper.GetUserDirectoryPath(_loginUserNo);
            // From here the user can no longer cancel.
            ShowLoginingText("已登录,正在初始化...", false);
            //登录逻辑处理
            _isCancelLogin = false;
            try
            {
                // Without the user's SQLite copy the login is abandoned.
                if (!LoginUserHelper.CopySqliteFile(_loginUserNo))
                {
                    LogHelper.WriteLog("拷贝sql文件失败");
                    XMPPServerProxy.Instance.LoginOut();
                    LoginError("加载用户数据失败，请确认当前系统用户权限。");
                    return;
                }
                // Fills the shared helpers and proxies that the rest of the program reads the
                // current user from.
                UserInitialHelper.UserInitialDataSuccess(initModel);
                UserProxy.Instance.CurrentUserNo = _loginUserNo;
                CommonDataHelper.ThirdUrl = DataService.Instance.ServerUrl;
                CommonDataHelper.UserNo = _loginUserNo;
                CommonDataHelper.LoginUserName = _loginUserName;
                CommonDataHelper.UserType = _userType;
                CommonDataHelper.SmeUserNo = _smeUserId;
                // ThirdUserNo is read only after UserInitialDataSuccess has run.
                InitServiceClient(DataService.Instance.ServerUrl, UserProxy.Instance.ThirdUserNo, _loginPassword);
                // The out arguments write the avatar folder paths straight into HeaderManage's
                // static fields.
                LoginUserHelper.CreateHeaderDirectory(UserProxy.Instance.CurrentUserNo,
                                                      out HeaderManage.DownloadDir, out HeaderManage.NomalDir,
                                                      out HeaderManage.Size100Dir, out HeaderManage.Size50Dir);
                UpdateHelper.UpdateDb();
                // The login page saves the address, the account and the login way for the next start.
                Messenger.Default.Send(true, MessengerTokenEnum.SaveUserInfo);
                // The login view closes before the history data loads and before the main window
                // is shown.
                Messenger.Default.Send(true, MessengerTokenEnum.CloseLoginView);//到MainView
                //进入页面Dataset加载数据
                OrganDataHelper.SetHistoryData();
                GroupFactory.SetHistoryData();
                OnLineRefreshDataHelper.GetHistory();
                // Resolving the control model creates the ChatHistoryListControlModel instance in
                // the container, on the UI thread, whose context the list's changes then go through.
                SyncContextSend(() => InitChatHistoryList());
                ApplySkin();
                Messenger.Default.Send(true, MessengerTokenEnum.MainWindowShow);

                SyncContextPost(() => Messenger.Default.Send(string.Empty, MessengerTokenEnum.LoginConnectSuccess));
                OnLineRefreshDataHelper.SetProgramProxy();
                OnLineRefreshDataHelper.StartLoadOnlineData();
                XMPPServerProxy.Instance.StartCheckConnect();
                UserStatusProxy.Instance.GetUnkownUserStatus();
            }
            catch (Exception ex)
            {
                // Any exception in the steps above ends the attempt the same way as a failed copy:
                // log, log out, error hint, back to the login page.
                LogHelper.WriteLog("登录后初始化失败：", ex);
                XMPPServerProxy.Instance.LoginOut();
                LoginError("加载用户数据失败，请确认当前系统用户权限。");
            }
        }

        /// <summary>
        /// Applies the saved skin. In a method of its own because the skin command holds WPF types:
        /// where WPF is missing (Mono) the step fails inside LoginSuccess's try, instead of
        /// LoginSuccess as a whole failing to load.
        /// </summary>
        private void ApplySkin()
        {
            ChangedSkinCommand changedSkinCommand = new ChangedSkinCommand();
            changedSkinCommand.Execute(AppInitProxy.Instance.Skin);
        }

        protected void InitServiceClient(string thirdserver, string userno, string password)
        {
            // SimpleIoc refuses a second factory for the same type, so the previous user's
            // registration is removed before this user's is added.
            SimpleIoc.Default.Unregister<AbstractService>();
            // Each resolve creates a new client with this user's server, number and password.
            // Registered as AbstractService, the type V8Service, PDCAService and the other
            // platform services resolve.
            SimpleIoc.Default.Register<AbstractService>(() =>
            {
                // The factory captures this user's server, number and password.
                return new ServiceClient(thirdserver, userno, password);
            });
            // The file services (group share, notices, avatars) are resolved without caching over
            // a factory of this user's client.
            SimpleIoc.Default.Unregister<WelriLix.Services.FileService.FileServiceFactory>();
            SimpleIoc.Default.Register<WelriLix.Services.FileService.FileServiceFactory>();
            // Upload and download services are registered once, the first time; later logins keep
            // those registrations.
            if (!SimpleIoc.Default.IsRegistered<WelriLix.Services.FileService.FileUploadService>())
            {
                SimpleIoc.Default.Register<WelriLix.Services.FileService.FileUploadService>();
                SimpleIoc.Default.Register<WelriLix.Services.FileService.FileDownloadService>();
            }
            // The meetings' platform calls, over this user's client.
            SimpleIoc.Default.Unregister<WelriLix.Services.MeetingService>();
            SimpleIoc.Default.Register<WelriLix.Services.MeetingService>();
            // Runs after all registrations above are in place.
            V8Service.Instance.Init();
        }


        public void InitData()
        {
            //读取在线职员、在线客服等逻辑
            Task.Factory.StartNew(() =>
            {
                // Runs on a thread-pool task; the cancel check comes after the reply, so a cancel
                // during the wait drops the result.
                var result = UserInitialHelper.GetUserInitialData(XMPPServerProxy.Instance);
                if (_isCancelLogin)
                {
                    return;
                }
                if (result.Status == IqReceiveStatus.Success)
                {
                    // If UserState is not a UserInitDataModel, initModel is null.
                    var initModel = result.UserState as UserInitDataModel;
                    InitDataSuccess(initModel);
                    return;
                }

                // Any status other than Success, timeout included, ends the attempt; the status is
                // logged after the hint.
                LoginError("连接服务器失败或者超时，请稍后登录");
                LogHelper.WriteLog("获取初始化信息超时或者失败:" + result.Status);
            });
        }

        private void InitDataSuccess(UserInitDataModel initModel)
        {
            // An expired auto-login period sends the user back to log in by hand.
            if (CheckIsAutoLoginTimeout(initModel))
            {
                LoginError("登录已失效，请重新登录");
            }
            else
            {
                LoginSuccess(initModel);
            }
        }
        #endregion

        /// <summary>
        /// 保存登录信息
        /// </summary>
        /// <returns></returns>
        public virtual bool SaveLoginInfo()
        {
            var setting = proxys.LocalSettingProxy.GetInstance();
            // Stores the auto-start choice and the current way; the base always returns true, and
            // overrides can add more.
            setting.IsAutoLogin = IsAutoStart;
            setting.LastLoginWay = GetLoginWay();

            return true;
        }

        protected void AlterLogWriteAddress(string userName)
        {
            // Only the first log4net appender is changed, and only if it is a RollingFileAppender.
            var appender = LogManager.GetRepository().GetAppenders().FirstOrDefault() as RollingFileAppender;
            if (appender != null)
            {
                // Logs move to AppDirectory + "log\<userName>\"; ActivateOptions makes the new
                // path take effect.
                appender.File = string.Format(@"{0}log\{1}\", LoginUserHelper.AppDirectory, userName);
                appender.ActivateOptions();
            }
        }

        /// <summary>
        /// 检测是否登录超时
        /// </summary>
        /// <param name="initModel"></param>
        /// <returns></returns>
        public bool CheckIsAutoLoginTimeout(UserInitDataModel initModel)
        {
            // Server time is preferred; local time is used only when the server sent none.
            var time = (initModel.ServerTime ?? DateTime.Now);
            _lastLoginTime = time;
            bool isTimeout = true;
            // Example: first login at day 1 10:00 with MsgPcAutoLoginDay 7: an auto-login at day 8
            // 10:01 is past day 1 + 7 days and times out, while day 8 09:59 passes.
            if (_isCurAutoLogin)
            {
                //自动登录时候检测是否已过期
                int autoLoginDay = 0;
                if (_loginRule != null)
                {
                    autoLoginDay = _loginRule.MsgPcAutoLoginDay ?? 0;
                }

                // A missing rule, a null day count, zero or a negative value means auto-login
                // never expires.
                if (autoLoginDay <= 0)
                {
                    isTimeout = false;
                }
                else if (!_firstAutoLoginTime.HasValue)
                {
                    // Auto-login with no recorded first login time always counts as expired.
                    isTimeout = true;
                }
                else
                {
                    if (_firstAutoLoginTime.Value.AddDays(autoLoginDay) < time)
                    {
                        isTimeout = true;
                    }
                    else
                    {
                        isTimeout = false;
                    }
                }
            }
            else
            {
                //首次手动登录没有过期,记录下首次登录时间
                _firstAutoLoginTime = time;
                isTimeout = false;
            }

            return isTimeout;
        }

        /// <summary>
        /// 返回到登录页面
        /// </summary>
        public void CancelLogin()
        {
            //清除错误提示
            ClearErrorHint();
            //页面跳转
            JumpPage(GetPageType());
            // The flag is set after the page jump; the background steps see it at their next check
            // of _isCancelLogin.
            _isCancelLogin = true;
        }

        public abstract LoginPageType GetPageType();

        protected abstract void ConnectOpenfire();

        protected void LoginOpenfire()
        {
            // Stops when this user number is already logged in on this machine.
            if (App.CheckUserIsLogin(_loginUserNo))
            {
                LoginError("您已在本机登陆。");
                return;
            }
            // _userType 1 registers as Teacher; any other value registers as Student.
            GarmeNixLocator.Current.RegisterOrgCode(_companyCodeInfo.Code, _companyCodeInfo.CompanyName)
                .RegisterIdentiType(_userType == 1 ? IdentiType.Teacher : IdentiType.Student)
                .RegisterRunType(_companyCodeInfo.IsCloud).RegisterUserId(_loginUserNo);
            // Only starts the XMPP login with the stored number and password; the result is
            // handled elsewhere.
            XMPPServerProxy.Instance.Login(_loginUserNo, _loginPassword);
        }

        /// <summary>
        /// 最近会话列表（实现在 LoginTypeBaseModel.Chat.cs）
        /// </summary>
        partial void InitChatHistoryList();
    } //end LoginTypeBaseModel
}
