/*
 * Base view model for the login screens. ServerAddressLoad takes server address messages and uses
 * them to set which login ways are allowed. CheckUpdate fetches company info on a background task,
 * then runs an update check. It then resolves the XMPP server address and hands off to the
 * subclass's ConnectOpenfire. AutoLogin and LoginOpenfire exchange the long token for a short one,
 * register the service client and log in to XMPP. InitData loads the user's initial data, and
 * LoginSuccess then prepares local storage, shared state and the main window. InitUpdateInfo must
 * run before CheckUpdate, and _isCancelLogin is checked throughout so a cancelled attempt stops
 * quietly.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using AlreRa;
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;

using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Enum;
using WelriLix.Common.Header;
using WelriLix.Common.Http;
using WelriLix.Common.Login;
using WelriLix.ctrol;
using WelriLix.DataAccess.XMPP;
using WelriLix.facd;
using WelriLix.Helper;
using WelriLix.Interface;
using WelriLix.mvc.Common.Header;
using WelriLix.mvc.Common.Update;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.MeetingModel;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.XMPP;
using WelriLix.Proxy;
using WelriLix.proxys;
using WelriLix.Services;
using WelriLix.Services.IService;
using WelriLix.Ui.Controls.Util;
using WelriLix.Ulits;
using WelriLix.ViewModels.ChatHistory;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Main;

using System.Threading.Tasks;
using WelriLix.PlainObject.Login.Input;

namespace WelriLix.ViewModels.Login
{
    public abstract class LoginTypeBaseModel : CommonModelBase
    {
        private string _address;
        protected bool _isLoad;
        /// <summary>
        /// Last rule received through ServerAddressLoad; stays null until a LoginServerAddressLoad
        /// message arrives.
        /// </summary>
        protected LoginRule _loginRule;
        private bool _isAutoStart;
        private bool _isAutoLogining;
        /// <summary>
        /// Filled by CheckUpdate's background task; SetOpenfireAddress,
        /// HelperOnUpdateDetectionCompleted and LoginOpenfire read it, and the first two stop when
        /// it is null.
        /// </summary>
        protected CompanyCodeInfo _companyCodeInfo;
        /// <summary>
        /// _loginUserName, _loginUserNo, _loginImId, _smeUserId and _userType are only written by
        /// SetUserInfo. LoginSuccess and LoginOpenfire read them afterwards.
        /// </summary>
        protected string _loginUserName;
        protected string _loginUserNo;
        protected string _loginImId;
        protected bool _isCurAutoLogin;
        protected DateTime? _firstAutoLoginTime;
        protected DateTime _lastLoginTime;
        /// <summary>
        /// Set by CancelLogin. InitData, LoginSuccess and LoginError test it so that work still
        /// running for an abandoned attempt ends without showing hints or pages.
        /// </summary>
        protected bool _isCancelLogin;
        protected string _smeUserId;
        protected int _userType;
        private bool _canChangeLoginWay;
        private bool _canAccountLogin;
        private bool _canSmsLogin;
        private bool _canScanCodeLogin;
        /// <summary>
        /// The long token is sent to DataService.AutoLogin in exchange for the short _token.
        /// InitServiceClient then gets both.
        /// </summary>
        protected string _longToken;
        protected string _token;

        #region 免登陆
        public bool CanScanCodeLogin
        {
            get { return _canScanCodeLogin; }
            set { Set(() => CanScanCodeLogin, ref _canScanCodeLogin, value); }
        }
        public bool CanSmsLogin
        {
            get { return _canSmsLogin; }
            set { Set(() => CanSmsLogin, ref _canSmsLogin, value); }
        }
        public bool CanAccountLogin
        {
            get { return _canAccountLogin; }
            set { Set(() => CanAccountLogin, ref _canAccountLogin, value); }
        }
        /// <summary>
        /// Only the derived class sets this, in its SetCanChangeLoginWay override; the base code
        /// never assigns it.
        /// </summary>
        public bool CanChangeLoginWay
        {
            get => _canChangeLoginWay;
            set => Set(nameof(CanChangeLoginWay), ref _canChangeLoginWay, value);
        }
        public bool IsAutoStart
        {
            get { return _isAutoStart; }
            set => Set(nameof(IsAutoStart), ref _isAutoStart, value);
        }
        public string Address
        {
            get => _address;
            set => Set(nameof(Address), ref _address, value);
        }

        public ICommand UpdateServerAddressCommand { get; set; }
        public ICommand ChangeLoginWayCommand { get; set; }
        public ICommand LoginCommand { get; set; }

        public abstract LoginWay GetLoginWay();

        public abstract LoginPageType GetPageType();

        protected abstract void ConnectOpenfire();

        /// <summary>
        /// Commands are created here and not in the constructor, so they exist once the base class
        /// has run its own event registration.
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            UpdateServerAddressCommand = new RelayCommand(this.UpdateServerAddress);
            ChangeLoginWayCommand = new RelayCommand<LoginWay>(this.ChangeLoginWay);
            LoginCommand = new RelayCommand(Login);
        }

        /// <summary>
        /// ServerAddressLoad receives only messages sent with the LoginServerAddressLoad token.
        /// </summary>
        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            Messenger.Default.Register<ServerAddressInfo>(this, MessengerTokenEnum.LoginServerAddressLoad, ServerAddressLoad);
        }

        /// <summary>
        /// True once InitUpdateInfo has attached its handlers, so repeated calls do not subscribe a
        /// second time and get each completion event twice.
        /// </summary>
        private bool isResistUpdateReq;
        private UpdateDetection.UpdateDetectionHelper updateDetectionHelper;

        /// <summary>
        /// GetUpdate and CheckUpdateCompleted dereference updateDetectionHelper, so this must run
        /// before CheckUpdate. The helper's product code and raw version are passed to
        /// DrarerenNewUpdateHelper for later header building.
        /// </summary>
        public void InitUpdateInfo()
        {
            if (isResistUpdateReq)
            {
                return;
            }

            UpdateDetection.UpdateDetectionHelper helper = new UpdateDetection.UpdateDetectionHelper();
            helper.UpdateDetectionCompleted += HelperOnUpdateDetectionCompleted;
            helper.UpdateDetectionHint += HelperOnUpdateDetectionHint;
            updateDetectionHelper = helper;
            DrarerenNewUpdateHelper.Instance.SetUpdateInfo(helper.ProductCode, helper.ProductVersionRaw);
            isResistUpdateReq = true;
        }

        /// <summary>
        /// Base step of a manual login: clears the auto-login and cancel flags so an earlier
        /// CancelLogin does not silence the new attempt. Overrides are expected to call it before
        /// starting their own flow.
        /// </summary>
        protected virtual void Login()
        {
            _isCurAutoLogin = false;
            _isCancelLogin = false;
        }

        private void ServerAddressLoad(ServerAddressInfo addressInfo)
        {
            this.Address = addressInfo.Address;
            _loginRule = addressInfo.LoginRule;
            SetCanChangeLoginWayBase(_loginRule);
        }

        /// <summary>
        /// IsAllowScanCode is compared with true, so a null value leaves scan-code login disabled.
        /// The subclass hook runs after the three flags are set, so it can read them.
        /// </summary>
        private void SetCanChangeLoginWayBase(LoginRule loginRule)
        {
            this.CanAccountLogin = loginRule.IsAllowAccount;
            this.CanScanCodeLogin = loginRule.IsAllowScanCode == true;
            this.CanSmsLogin = loginRule.IsAllowMobile;
            SetCanChangeLoginWay(loginRule);
        }

        protected abstract void SetCanChangeLoginWay(LoginRule loginRule);

        /// <summary>
        /// The view model does not switch the way itself. It only broadcasts the selected way for
        /// whoever listens on LoginChangeLoginWayCompleted.
        /// </summary>
        protected virtual void ChangeLoginWay(LoginWay loginWay)
        {
            Messenger.Default.Send(loginWay, MessengerTokenEnum.LoginChangeLoginWayCompleted);
        }

        /// <summary>
        /// Passes the current way along, which lets the address editor return to this login way
        /// afterwards.
        /// </summary>
        protected virtual void UpdateServerAddress()
        {
            LoginWay loginWay = this.GetLoginWay();
            Messenger.Default.Send(loginWay, MessengerTokenEnum.LoginModifyAddressCommand);
        }

        public virtual void Load(bool isAutoStart)
        {
            this._isLoad = true;

            IsAutoStart = isAutoStart;
        }

        protected void JumpPage(LoginPageType pageType)
        {
            Messenger.Default.Send(pageType, MessengerTokenEnum.LoginJumpPage);
        }

        /// <summary>
        /// Runs on a pool thread, so everything it reaches through GetUpdate and
        /// CheckUpdateCompleted, including ConnectOpenfire, starts off the UI thread. A missing
        /// response or missing CompanyCodeInfo shows a hint and sends the user back to this page.
        /// </summary>
        protected void CheckUpdate(bool isAutoLogining)
        {
            _isAutoLogining = isAutoLogining;
            Task.Factory.StartNew(() =>
            {
                JsonCompanyCodeInfo jsonCompanyCodeInfo = DataService.Instance.GetCompanyCodeInfo();
                if (jsonCompanyCodeInfo == null || jsonCompanyCodeInfo.CompanyCodeInfo == null)
                {
                    ShowErrorHint("连接服务器失败或者超时，请稍后登录。");
                    CheckUpdateCompleted(false);
                }
                else
                {
                    _companyCodeInfo = jsonCompanyCodeInfo.CompanyCodeInfo;
                    string centerAddress = _companyCodeInfo.CenterAddress;
                    GetUpdate(centerAddress);
                }
            });
        }

        /// <summary>
        /// IsCancelUpdate is nullable. True means today's update was declined, so the check is
        /// skipped and login continues at once. Null or false starts detection, whose result comes
        /// back through HelperOnUpdateDetectionCompleted rather than from this call.
        /// </summary>
        private void GetUpdate(string centerAddress)
        {
            DrarerenNewUpdateHelper instance = DrarerenNewUpdateHelper.Instance;
            string updateHeaderInfo = instance.GetUpdateHeaderInfo(DataService.Instance.LoginClient.GetAddress());

            if (instance.IsCancelUpdate != null)
            {
                if (instance.IsCancelUpdate == true)
                {
                    LogHelper.Info("#296#The update was cancelled today.strparam=" + updateHeaderInfo);
                    CheckUpdateCompleted(true);
                    return;
                }
            }
            updateDetectionHelper.GetDependProVersionCode(DataService.Instance.ServerUrl, true,
                updateHeaderInfo);
        }


        void HelperOnUpdateDetectionHint(Type type, string msg)
        {
            LogHelper.Info(msg);
        }

        /// <summary>
        /// Order matters here. IsExit ends the process before any other step. A Latest or
        /// MineGreaterThanLatest status clears the cancelled-for-today mark, and IsRun false shows
        /// the status text. Login continues only when IsRun is true and company info has been
        /// loaded.
        /// </summary>
        private void HelperOnUpdateDetectionCompleted(object sender, UpdateDetection.Model.UpdateArgs e)
        {
            var helper = sender as UpdateDetection.UpdateDetectionHelper;

            if (helper == null) { return; }

            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {
                LogHelper.WriteLog($"更新中出现的问题：{e.ErrorMessage}");
            }
            if (e.IsExit)
            {
                System.Environment.Exit(0);
                return;
            }
            LogHelper.Info($"#337#The update was checked.status=={e.Status},newversion={helper.ProductVersionNew}");
            if (e.Status == UpdateDetection.Enum.UpdateStatus.Latest || e.Status == UpdateDetection.Enum.UpdateStatus.MineGreaterThanLatest)
            {
                DrarerenNewUpdateHelper.Instance.SetTodayIsCancelUpdate(false, helper.ProductVersionNew);
            }
            if (!e.IsRun)
            {
                ShowErrorHint(e.StatusMessage ?? string.Empty);
            }
            if (_companyCodeInfo == null) { return; }
            CheckUpdateCompleted(e.IsRun);
        }

        /// <summary>
        /// isLogin true records the version for UpdateHelper and the user agent, then resolves the
        /// server address and calls ConnectOpenfire. If resolving fails, or isLogin is false, the
        /// page in GetPageType is shown again.
        /// </summary>
        private void CheckUpdateCompleted(bool isLogin)
        {
            if (isLogin)
            {
                UpdateHelper.ShowVersion = updateDetectionHelper.ProduceVersion;
                UpdateHelper.ProductCode = updateDetectionHelper.ProductCode;
                UserAgentHelper.Init(UpdateHelper.ShowVersion);

                if (!this.SetOpenfireAddress())
                {
                    this.ShowErrorHint("连接服务器失败!");
                    this.JumpPage(this.GetPageType());
                    return;
                }
                this.ConnectOpenfire();
            }
            else
            {
                this.JumpPage(this.GetPageType());
            }
        }

        /// <summary>
        /// Works out the XMPP host and port, stores them on _companyCodeInfo and initialises the
        /// XMPP proxy with it. It returns false when company info is null or when any step throws;
        /// the exception is logged.
        /// </summary>
        protected bool SetOpenfireAddress()
        {
            try
            {
                string loginIp = string.Empty;
                int loginPort = 0;
                if (this._companyCodeInfo == null)
                {
                    return false;
                }
                if (this._companyCodeInfo.IsCloud)
                {
                    // Cloud mode expects LoginAddress as host and port joined by ':'. With
                    // "srv:5222" the IP becomes "srv" and the port 5222. A value without ':' or
                    // with a non-numeric port throws and lands in the catch.
                    string[] addressParts = this._companyCodeInfo.LoginAddress.Split(':');
                    loginIp = addressParts[0];
                    loginPort = Convert.ToInt32(addressParts[1]);
                }
                else
                {
                    var url = DataService.Instance.ServerUrl;

                    var protocolIndex = url.IndexOf("//");
                    if (protocolIndex > 0)
                    {
                        url = url.Substring(protocolIndex + 2);
                        var index = url.IndexOf("/");
                        if (index > 0)
                        {
                            url = url.Substring(0, index);
                        }

                        url = url.Split(':')[0];

                    }
                    loginIp = url;
                    // The port for the non-cloud case comes from the company record, not from the
                    // URL.
                    loginPort = _companyCodeInfo.OpenFirePort;
                }
                this._companyCodeInfo.LoginIp = loginIp;
                this._companyCodeInfo.LoginPort = loginPort;

                this._companyCodeInfo.OpenfireFilePort = this.GetOpenfireFileTransferPort(DataService.Instance.ServerUrl);

                this.InitXmpp().Init(this._companyCodeInfo);
                return true;
            }
            catch (System.Exception ee)
            {
                LogHelper.WriteLog("设置openfire地址错误", ee);
            }
            return false;
        }

        private int GetOpenfireFileTransferPort(string address)
        {
            int port = 0;
            var strp = @":(?<str>\d+?)/";
            var mt = System.Text.RegularExpressions.Regex.Match(address, strp);
            if (mt.Success)
            {
                Int32.TryParse(mt.Groups["str"].Value, out port);
            }
            return port;
        }

        /// <summary>
        /// Reuses the proxy registered in AppFacde. Otherwise the singleton is registered under its
        /// own Key, so later lookups by name find it.
        /// </summary>
        private XMPPServerProxy InitXmpp()
        {
            XMPPServerProxy xmppForSdk = AppFacde.GetInstance().GetProxy("XMPPServerProxy") as XMPPServerProxy;
            if (xmppForSdk == null)
            {
                xmppForSdk = XMPPServerProxy.Instance;
                AppFacde.GetInstance().RegistProxy(xmppForSdk.Key, xmppForSdk);
            }
            return xmppForSdk;
        }


        /// <summary>
        /// The stored auto-login flag is cleared even for a cancelled attempt, so a failed
        /// auto-login is not retried at next start. Only an active attempt logs out of XMPP, shows
        /// the message and returns to this login page.
        /// </summary>
        public virtual void LoginError(string errorMsg)
        {
            LocalSettingProxy.GetInstance().IsAutoLogin = false;
            if (this._isCancelLogin)
            {
                return;
            }
            XMPPServerProxy.Instance.LoginOut();
            this.ShowErrorHint(errorMsg);
            this.JumpPage(this.GetPageType());
        }

        /// <summary>
        /// Sends the progress text with its cancel option, then switches to the Login page where
        /// that text is shown.
        /// </summary>
        protected void ShowLoginingText(string text, bool isCanCancel)
        {
            LoginngTextShowParam param = new LoginngTextShowParam()
            { Text = text, IsCanCancel = isCanCancel };
            Messenger.Default.Send(param, MessengerTokenEnum.LoginShowLoginText);
            JumpPage(LoginPageType.Login);
        }

        /// <summary>
        /// The IM id is used as both the XMPP user name and the password. The cancel flag is reset
        /// after the progress text becomes non-cancellable, because past this point the attempt can
        /// no longer be abandoned.
        /// </summary>
        public void LoginSuccess(UserInitDataModel initModel)
        {

            if (this._isCancelLogin)
            {
                return;
            }
            UserData user = new UserData()
            {
                LoginName = this._loginUserName,
                UserName = this._loginImId,
                PassWord = this._loginImId,
            };
            XMPPServerProxy.Instance.InitUser(user);
            MyXmppObject.Userdirectorypath = LoginUserHelper.GetUserDirectoryPath(this._loginImId);

            this.ShowLoginingText("已登录,正在初始化...", false);
            this._isCancelLogin = false;

            try
            {
                // The user's SQLite file must be copied before anything reads user data. On
                // failure the attempt ends with a permission hint.
                if (!LoginUserHelper.CopySqliteFile(this._loginImId))
                {
                    LogHelper.WriteLog("拷贝sql文件失败");
                    XMPPServerProxy.Instance.LoginOut();
                    this.LoginError("加载用户数据失败，请确认当前系统用户权限。");
                    return;
                }

                UserInitialHelper.UserInitialDataSuccess(initModel);



                UserProxy.Instance.CurrentUserNo = _loginImId;
                UserProxy.Instance.ThirdUserNo = this._loginUserNo;
                CommonDataHelper.ThirdUrl = DataService.Instance.ServerUrl;
                CommonDataHelper.UserNo = this._loginImId;
                CommonDataHelper.LoginUserName = this._loginUserName;
                CommonDataHelper.UserType = this._userType;

                //创建用户头像缓存文件夹
                LoginUserHelper.CreateHeaderDirectory(UserProxy.Instance.CurrentUserNo,
                    out HeaderManage.DownloadDir, out HeaderManage.NomalDir,
                    out HeaderManage.Size100Dir, out HeaderManage.Size50Dir);

                // 数据库更新
                UpdateHelper.UpdateDb();
                // Sent after UpdateDb, so listeners see the schema already upgraded.
                Messenger.Default.Send(true, MessengerTokenEnum.DatabaseInitializedSucceed);
                // 初始化需要的代理
                Stopwatch watch = new Stopwatch();
                watch.Start();

                var skinCommand = new ChangedSkinCommand();
                skinCommand.Execute(AppInitProxy.Instance.Skin);
                OnLineRefreshDataHelper.SetProgramProxy();

                FirstLoginDataHelper.LoadOnlineData();
                watch.Stop();

                ChatHistoryListControlModel chatHistoryListModel = SimpleIoc.Default.GetInstance<ChatHistoryListControlModel>();
                watch.Restart();
                chatHistoryListModel.Load();
                watch.Stop();

                Messenger.Default.Send(true, MessengerTokenEnum.DatabaseOpenSucceed);
                // The main-window message goes through SyncContextSend because this method runs on
                // InitData's pool thread.
                this.SyncContextSend(() =>
                {
                    Messenger.Default.Send("", MessengerTokenEnum.LoginShowMianWindow);
                });
                XMPPServerProxy.Instance.StartCheckConnect();
                UserStatusProxy.Instance.GetUnkownUserStatus();
                //更换登录背景
                ILoginBackgroundService instance = SimpleIoc.Default.GetInstance<ILoginBackgroundService>();
                instance?.CheckAndUpdateLoginBackgroundPath();
            }
            catch (System.Exception ee)
            {
                LogHelper.WriteLog("登录后初始化失败：", ee);
                XMPPServerProxy.Instance.LoginOut();
                this.LoginError("加载用户数据失败，请确认当前系统用户权限。");
            }
        }

        /// <summary>
        /// Both registrations return the single client built with the current tokens. The old
        /// registrations are removed first so later resolutions do not get a client from a previous
        /// login. V8Service is initialised afterwards, once the new client can be resolved.
        /// </summary>
        protected void InitServiceClient(AbstractService clientLogin, string token, string longToken)
        {
            SimpleIoc.Default.Unregister<ServiceClient>();
            SimpleIoc.Default.Unregister<AbstractService>();
            var serviceClient = new ServiceClient(clientLogin, token, longToken);

            SimpleIoc.Default.Register(() =>
            {
                return serviceClient;
            });
            SimpleIoc.Default.Register<AbstractService>(() => { return serviceClient; });

            WelriLix.Services.V8Service.Instance.Init();
        }

        /// <summary>
        /// Runs on a pool thread. A cancel that arrives while the request is pending makes the
        /// result be ignored. Any status other than Completed is treated as a timeout or failure.
        /// </summary>
        public void InitData()
        {
            Task.Factory.StartNew(() =>
            {
                XmppIqReturnEventArgs param = UserInitialHelper.GetUserInitialData(XMPPServerProxy.Instance);
                if (this._isCancelLogin)
                {
                    return;
                }
                if (param.Status == IqReceiveStatus.Completed)
                {
                    UserInitDataModel tag = (param.UserState as UserInitDataModel);
                    this.InitDataSuccess(tag);
                    return;
                }
                this.LoginError("连接服务器失败或者超时，请稍后登录");
                LogHelper.WriteLog("获取初始化信息超时或者失败:" + param.Status.ToString());
            }
            );
        }

        private void InitDataSuccess(UserInitDataModel initModel)
        {
            this.LoginSuccess(initModel);
        }

        /// <summary>
        /// Stores the auto-start choice and this view's login way for the next start. The base
        /// version always returns true; overrides may return false.
        /// </summary>
        public virtual bool SaveLoginInfo()
        {
            LocalSettingProxy instance = LocalSettingProxy.GetInstance();
            instance.IsAutoLogin = this.IsAutoStart;
            LoginWay loginWay = this.GetLoginWay();
            instance.LastLoginWay = new LoginWay?(loginWay);
            return true;
        }

        /// <summary>
        /// Only the first appender is changed, and only if it is a RollingFileAppender. Its file
        /// becomes AppDirectory + "log\&lt;userName&gt;\", and ActivateOptions applies the new
        /// path.
        /// </summary>
        protected void AlterLogWriteAddress(string userName)
        {
            var appender = log4net.LogManager.GetRepository().GetAppenders().FirstOrDefault() as log4net.Appender.RollingFileAppender;
            if (appender != null)
            {
                appender.File = string.Format(@"{0}log\{1}\", LoginUserHelper.AppDirectory, userName);
                appender.ActivateOptions();
            }
        }

        /// <summary>
        /// The flag is set after the page change. Background steps already running see it the next
        /// time they check and stop without further hints.
        /// </summary>
        public void CancelLogin()
        {
            this.ClearErrorHint();
            this.JumpPage(this.GetPageType());
            this._isCancelLogin = true;
        }

        /// <summary>
        /// Exchanges the stored long token for a short token. A failed exchange reports the server
        /// message, or a default text when it is empty, and the login stops there.
        /// </summary>
        protected void AutoLogin(string loginWay)
        {
            Json_ResposeResultBase<string> result = DataService.Instance.AutoLogin(loginWay, this._longToken);
            string token;
            if (!result.TryGetResult(out token, 0))
            {
                string text = result?.Message;
                if (string.IsNullOrEmpty(text))
                {
                    text = "登录失败";
                }
                this.LoginError(text);
                return;
            }
            this._token = token;
            this.LoginOpenfire();
        }

        /// <summary>
        /// InitServiceClient runs first so the IUserService resolved without caching uses the new
        /// tokens. After SetUserInfo fills the user fields, a second session for the same IM id is
        /// refused. Identity registration maps user type 1 to Teacher and every other value to
        /// Student. XMPP login is then started, and its result is handled outside this method.
        /// </summary>
        protected void LoginOpenfire()
        {
            this.InitServiceClient(DataService.Instance.LoginClient, this._token, this._longToken);
            Json_ResposeResultBase<LoginInfo> loginUserInfo = SimpleIoc.Default.GetInstanceWithoutCaching<IUserService>().GetLoginUserInfo();
            LoginInfo loginInfo;
            if (!loginUserInfo.TryGetResult(out loginInfo, 1))
            {
                string text = loginUserInfo?.Message;
                if (string.IsNullOrEmpty(text))
                {
                    text = "登录失败";
                }
                this.LoginError(text);
                return;
            }
            this.SetUserInfo(loginInfo.UserInfo);

            V8Service.Instance.UserNo = this._loginUserNo;
            if (App.CheckUserIsLogin(this._loginImId))
            {
                this.LoginError("您已在本机登陆。");
                return;
            }

            GarmeNixLocator.Current.RegisterOrgCode(_companyCodeInfo.Code, _companyCodeInfo.CompanyName)
                .RegisterIdentiType(_userType == 1 ? IdentiType.Teacher : IdentiType.Student)
                .RegisterRunType(_companyCodeInfo.IsCloud).RegisterUserId(this._loginUserNo);
            XMPPServerProxy.Instance.Login(this._loginImId, "");


        }

        /// <summary>
        /// A null user leaves the previous values in place. An empty ImId falls back to UserId, and
        /// a null UserType becomes 0, which LoginOpenfire maps to Student.
        /// </summary>
        private void SetUserInfo(LoginUserInfo userInfo)
        {
            if (userInfo == null)
            {
                return;
            }
            this._lastLoginTime = DateTime.Now;
            this._loginUserName = userInfo.LoginName;
            this._loginUserNo = userInfo.UserId;
            this._loginImId = (string.IsNullOrEmpty(userInfo.ImId) ? userInfo.UserId : userInfo.ImId);
            this._smeUserId = userInfo.SmeUserId;
            this._userType = (userInfo.UserType ?? 0);
        }
        #endregion
    }
}
