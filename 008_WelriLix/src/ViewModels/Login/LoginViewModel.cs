/*
 * Drives the login window: it chooses which login page to show, reacts to login results and swaps
 * in a downloaded background picture. On load it checks the server address setup and falls back to
 * the server settings page if that fails. Otherwise it sends the address to DataService and other
 * listeners, fetches the image, and picks a login way from the saved last way, the auto-login flag
 * and the server's login rule. The chosen child model is kept in _curLoginModel. The Messenger
 * handlers for login status, time-out, saving and cancel all forward to it, so they expect a page
 * to have been loaded first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Http;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.Login.JsonModels;
using WelriLix.PlainObject.MvcModel;
using WelriLix.proxys;
using WelriLix.Service;
using WelriLix.Services;
using DataService = WelriLix.Service.DataService;
using WelriLix.ViewModels.Common;
using Image = System.Drawing.Image;

namespace WelriLix.ViewModels.Login
{
    /// <summary>
    ///     登录的数据对象
    /// </summary>
    public class LoginViewModel : CommonModelBase
    {
        /// <summary>
        /// 是否显示初始化图片
        /// </summary>
        private bool isShowInitImage = true;


        /// <summary>
        /// 是否显示新图片
        /// </summary>
        private bool isShowNewImage = false;

        /// <summary>
        /// 新图片
        /// </summary>
        private BitmapFrame bitmapInitImage = null;

        #region v3.4.0

        /// <summary>
        /// Created once with the view model and never replaced; Initialize puts it in _loginModels
        /// alongside the account and SMS models.
        /// </summary>
        public ScanCodeLoginControlModel ScanCodeLoginControlModel { get; } = new ScanCodeLoginControlModel();

        #endregion


        /// <summary>
        /// 服务器地址设置控件
        /// </summary>
        private ServerAddressSetControlModel _serverAddressSetControlModel;

        /// <summary>
        /// Temp path of the latest background download: a fresh GUID-named .png under the system
        /// temp folder on each call of GetLoginBackgroundImage.
        /// </summary>
        private string ImageFileUrl = null;

        /// <summary>
        /// 页面类型
        /// </summary>
        private LoginPageType _pageType;

        /// <summary>
        /// 账号登录控件
        /// </summary>
        private AccountLoginControlModel _accountLoginControlModel;

        private SmsLoginControlModel _smsLoginControlModel;

        private LoginingControlModel _loginingControlModel;

        private MuticAccountControlModel _muticAccountControlModel;

        /// <summary>
        /// Login page model last chosen by LoadPage, null until a page has been loaded; every
        /// login-status, time-out, save and cancel message is forwarded to it.
        /// </summary>
        private LoginTypeBaseModel _curLoginModel;

        /// <summary>
        /// Lookup list that LoadPage searches by GetLoginWay; a login way with no matching model
        /// here makes LoadPage throw.
        /// </summary>
        private List<LoginTypeBaseModel> _loginModels;

        public MuticAccountControlModel MuticAccountControlModel
        {
            get { return _muticAccountControlModel; }
            set { Set(() => MuticAccountControlModel, ref _muticAccountControlModel, value); }
        }

        public LoginingControlModel LoginingControlModel
        {
            get { return _loginingControlModel; }
            set { Set(() => LoginingControlModel, ref _loginingControlModel, value); }
        }

        /// <summary>
        /// 页面类型
        /// </summary>
        public LoginPageType PageType
        {
            get { return _pageType; }
            set { Set(() => PageType, ref _pageType, value); }
        }

        /// <summary>
        /// 服务器地址设置控件
        /// </summary>
        public ServerAddressSetControlModel ServerAddressSetControlModel
        {
            get { return _serverAddressSetControlModel; }
            set { Set(() => ServerAddressSetControlModel, ref _serverAddressSetControlModel, value); }
        }

        public SmsLoginControlModel SmsLoginControlModel
        {
            get { return _smsLoginControlModel; }
            set { Set(() => SmsLoginControlModel, ref _smsLoginControlModel, value); }
        }

        /// <summary>
        /// 账号登录控件
        /// </summary>
        public AccountLoginControlModel AccountLoginControlModel
        {
            get { return _accountLoginControlModel; }
            set { Set(() => AccountLoginControlModel, ref _accountLoginControlModel, value); }
        }

        public ICommand LoadedCommand { get; set; }

        /// <summary>
        /// 是否显示初始化图片
        /// </summary>
        public bool IsShowInitImage
        {
            get { return isShowInitImage; }
            set
            {
                isShowInitImage = value;
                this.RaisePropertyChanged(() => this.IsShowInitImage);
            }
        }

        /// <summary>
        /// 是否显示新图片
        /// </summary>
        public bool IsShowNewImage
        {
            get { return isShowNewImage; }
            set
            {
                isShowNewImage = value;
                this.RaisePropertyChanged(() => this.IsShowNewImage);
            }
        }

        /// <summary>
        /// 新图片
        /// </summary>
        public BitmapFrame BitmapNewImage
        {
            get { return bitmapInitImage; }
            set
            {
                bitmapInitImage = value;
                this.RaisePropertyChanged(() => this.BitmapNewImage);
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            // Child models are assigned to the fields directly, so no property-change notification
            // fires for them here.
            _serverAddressSetControlModel = new ServerAddressSetControlModel();
            // This completion event is how the server settings page hands control back to login
            // page selection.
            _serverAddressSetControlModel.ServerAddressSetCompleted += ServerAddressSetControlModelOnServerAddressSetCompleted;

            _accountLoginControlModel = new AccountLoginControlModel()
            {
                Parent = this
            };
            _smsLoginControlModel = new SmsLoginControlModel();
            _loginingControlModel = new LoginingControlModel();
            _muticAccountControlModel = new MuticAccountControlModel();
            // Order only matters if two models report the same login way, since LoadPage takes the
            // first match.
            _loginModels = new List<LoginTypeBaseModel>()
            {
                this.AccountLoginControlModel,
                this.SmsLoginControlModel,
                this.ScanCodeLoginControlModel,
            };

        }


        public void GetLoginBackgroundImage()
        {
            // Queues the request as a task so Loaded and the server-set handler return without
            // waiting for the image.
            Task.Factory.StartNew(() =>
            {
                Json_ResposeResultBase<List<ImageInfo>> result = DataService.Instance.GetFindRotateImages("P0001", 1, 0);

                // Only a status of 0 with at least one image leads to a download, and only the
                // first image's FilePath is used; otherwise an error is logged and the initial
                // image stays shown.
                if (result != null && result.Status == 0 && result.Result.Count() > 0)
                {
                    string saveRoot = Path.GetTempPath();

                    // A new GUID name per call keeps repeated calls, on load and after each server
                    // change, from writing to the same file.
                    ImageFileUrl = Path.Combine(saveRoot, Guid.NewGuid() + ".png");

                    //开始下载
                    HttpDownloadHelper download = new HttpDownloadHelper();
                    download.DownloadCompleted += DownloadOnDownloadCompleted;
                    download.StartDownload(0, ImageFileUrl, DataService.Instance.GetFindRotateImageById(result.Result[0].FilePath), null);
                }
                else
                {
                    LogHelper.SaveLogInfo(this.GetType(), $"【LoginGetImageError】获取图片推送接口返回错误！", LogHelper.LogLevel.Error);
                }
            });
        }

        /// <summary>
        /// Failed downloads are ignored without logging; on success the path is checked, then the
        /// image swap and the bound property changes run inside SyncContextPost.
        /// </summary>
        private void DownloadOnDownloadCompleted(object sender, DownloadCompletedEventArgs e)
        {
            if (e.Status == DownloadStatus.Success)
            {
                string path = e.FileName;

                if (string.IsNullOrEmpty(path))
                {
                    LogHelper.SaveLogInfo(this.GetType(), "【下载文件回调事件】异常，行154！", LogHelper.LogLevel.Error);
                    return;
                }

                if (!File.Exists(path))
                {
                    LogHelper.SaveLogInfo(this.GetType(), "【下载推广图片异常，未获取到图片】", LogHelper.LogLevel.Error);
                    return;
                }

                this.SyncContextPost(() =>
                {
                    this.IsShowInitImage = false;
                    this.IsShowNewImage = true;
                    System.Drawing.Image imageData = ImageConvert.GetBitmap(path);
                    BitmapSource test = ImageConvert.BitmapToBitmapSource(imageData);
                    BitmapFrame frame = BitmapFrame.Create(test);
                    this.BitmapNewImage = frame;

                    // The temp file is removed only after the bitmap has been built from it.
                    File.Delete(path);
                });
            }
        }

        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            LoadedCommand = new RelayCommand(Loaded);
        }

        /// <summary>
        /// Each registration uses a token, so only messages sent with that MessengerTokenEnum value
        /// reach the handler; Cleanup removes them all.
        /// </summary>
        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            //切换登录方式
            Messenger.Default.Register<LoginWay>(this, MessengerTokenEnum.ChangeLoginWay, ChangeLoginWay);
            Messenger.Default.Register<LoginWay>(this, MessengerTokenEnum.UpdateServerAddress, UpdateServerAddress);
            Messenger.Default.Register<UserLoginEventArgs>(this, MessengerTokenEnum.LoginStatus, UserLoginStatusChange);
            Messenger.Default.Register<LoginPageType>(this, MessengerTokenEnum.JumpPage, JumpPage);
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.LoginReadTimeOut, LoginReadTimeOut);
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.SaveUserInfo, SaveUserInfo);
            Messenger.Default.Register<bool>(this, MessengerTokenEnum.CancelLogin, CancelLogin);
        }

        /// <summary>
        /// 登录页面加载事件
        /// </summary>
        private void Loaded()
        {
            // When Init returns false the server settings page opens with no preferred login way,
            // and the rest of loading waits for ServerAddressSetCompleted.
            if (!_serverAddressSetControlModel.Init())
            {
                LoadServerSetPage(null);
                return;
            }
            ServerAddressInfo addressInfo = _serverAddressSetControlModel.GetCurrentAddressInfo();
            //向后台请求配置文件
            _serverAddressSetControlModel.RefreshLoginRuleBack(addressInfo.Address);
            // DataService is initialised with the address before GetLoginBackgroundImage queues
            // its DataService requests.
            NoticeServerAddressToLogin(addressInfo);
            GetLoginBackgroundImage();
            LoginWay? loginWay = LocalSettingProxy.GetInstance().LastLoginWay;
            bool isAutoStart = LocalSettingProxy.GetInstance().IsAutoLogin;
            // Example: a saved way of Sms with auto-login on and mobile allowed opens the SMS page
            // with isAutoStart true; with auto-login off, the server's rule picks the page
            // instead.
            LoadLoginWayAuto(addressInfo, loginWay, isAutoStart);
        }

        private void NoticeServerAddressToLogin(ServerAddressInfo addressInfo)
        {
            DataService.Instance.Init(addressInfo.Address);
            Messenger.Default.Send(addressInfo, MessengerTokenEnum.ServerAddressLoad);
        }

        /// <summary>
        /// 加载服务器设置页面
        /// </summary>
        private void LoadServerSetPage(LoginWay? loginWay)
        {
            _serverAddressSetControlModel.Load(loginWay);
            PageType = LoginPageType.ServerAddressSet;
        }

        private void UpdateServerAddress(LoginWay loginWay)
        {
            LoadServerSetPage(loginWay);
        }

        /// <summary>
        /// Null means nothing to load and returns quietly; a way with no model in _loginModels
        /// throws ArgumentOutOfRangeException. Otherwise the model becomes current before PageType
        /// switches and its Load runs.
        /// </summary>
        private void LoadPage(LoginWay? loginWay, bool isAutoStart)
        {
            if (loginWay == null)
                return;
            LoginTypeBaseModel curLoginModel = this._loginModels.FirstOrDefault(m => m.GetLoginWay() == loginWay);
            if (curLoginModel == null)
                throw new ArgumentOutOfRangeException(nameof(loginWay), loginWay, null);
            this._curLoginModel = curLoginModel;
            PageType = curLoginModel.GetPageType();
            curLoginModel.Load(isAutoStart);
        }

        //服务器地址设置完成后，加载登录方式
        private void ServerAddressSetControlModelOnServerAddressSetCompleted(bool isSet, LoginWay? loginWay)
        {
            // When isSet is false the given login way is reopened without auto-login, and the
            // server is not re-announced nor the image refetched.
            if (!isSet)
            {
                LoadPage(loginWay, false);
                return;
            }
            ServerAddressInfo addressInfo = _serverAddressSetControlModel.GetCurrentAddressInfo();
            NoticeServerAddressToLogin(addressInfo);
            LoadLoginWay(addressInfo);
            this.GetLoginBackgroundImage();
        }

        /// <summary>
        /// Auto-start applies only to the saved last way; if it is null or not allowed by the login
        /// rule, selection falls back to LoadLoginWay with auto-login off.
        /// </summary>
        private void LoadLoginWayAuto(ServerAddressInfo addressInfo, LoginWay? loginWay, bool isAutoStart = false)
        {
            if (isAutoStart && LoadLoginWayStart(addressInfo, loginWay, true))
            {
                return;
            }
            LoadLoginWay(addressInfo);
        }

        private void LoadLoginWay(ServerAddressInfo addressInfo)
        {
            // Fallback order is the rule's FirstLoginWay if allowed, then scan code, then SMS,
            // then account. Example: FirstLoginWay null, scan code not allowed, IsAllowMobile true
            // gives the SMS page.
            if (LoadLoginWayStart(addressInfo, addressInfo.LoginRule.FirstLoginWay, false))
            {
                return;
            }
            // Compared with true, so only an explicit true value allows scan-code login.
            if (addressInfo.LoginRule.IsAllowScanCode == true)
            {
                LoadPage(LoginWay.ScanCode, false);
                return;
            }
            if (addressInfo.LoginRule.IsAllowMobile)
            {
                LoadPage(LoginWay.Sms, false);
                return;
            }
            // Account is the last resort and is loaded without consulting IsAllowAccount.
            LoadPage(LoginWay.Account, false);
        }

        /// <summary>
        /// Returns true only when a page was loaded, that is, when the requested way is non-null
        /// and permitted by addressInfo.LoginRule.
        /// </summary>
        private bool LoadLoginWayStart(ServerAddressInfo addressInfo, LoginWay? loginWay, bool isAutoStart)
        {
            if (loginWay == null)
            {
                return false;
            }
            if (loginWay == LoginWay.Account && addressInfo.LoginRule.IsAllowAccount)
            {
                LoadPage(LoginWay.Account, isAutoStart);
            }
            else if (loginWay == LoginWay.Sms && addressInfo.LoginRule.IsAllowMobile)
            {
                LoadPage(LoginWay.Sms, isAutoStart);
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

        private void ChangeLoginWay(LoginWay loginWay)
        {
            LoadPage(loginWay, false);
        }

        private LoginTypeBaseModel GetCurLoginModel()
        {
            return _curLoginModel;
        }

        /// <summary>
        /// 登录状态变化
        /// </summary>
        /// <param name="e"></param>
        private void UserLoginStatusChange(UserLoginEventArgs e)
        {
            LoginTypeBaseModel curModel = GetCurLoginModel();
            // Statuses other than the four handled here are ignored.
            switch (e.Status)
            {
                case UserLoginStatus.AuthError:
                    string message = "用户名或密码错误，请重新输入";
                    // A LoginAuthErrorInfo payload with a non-empty ErrorMessage replaces the
                    // default wrong-password text.
                    if (e.param is LoginAuthErrorInfo param && !string.IsNullOrEmpty(param.ErrorMessage))
                    {
                        message = param.ErrorMessage;
                    }
                    curModel.LoginError(message);
                    break;
                case UserLoginStatus.Error:
                    curModel.LoginError("登录失败，请稍候重试");
                    break;
                case UserLoginStatus.ConnectServerError:
                    curModel.LoginError("连接服务器失败或者超时，请稍后登录");
                    break;
                case UserLoginStatus.LoginSuccess:
                    // On success the current model's InitData carries on with post-login work
                    // instead of showing an error.
                    curModel.InitData();
                    break;
            }
        }

        private void LoginReadTimeOut(bool obj)
        {
            LoginTypeBaseModel curModel = GetCurLoginModel();
            // A time-out shows the same message as ConnectServerError; the bool payload is not
            // read.
            curModel.LoginError("连接服务器失败或者超时，请稍后登录");
        }

        private void JumpPage(LoginPageType pageType)
        {
            PageType = pageType;
        }

        private void SaveUserInfo(bool obj)
        {
            try
            {
                // The server address is saved before the current model's login info; an exception
                // from either is logged and swallowed, so the sender never learns of the failure.
                this._serverAddressSetControlModel.SaveServerAddressInfo();
                LoginTypeBaseModel curModel = GetCurLoginModel();
                curModel.SaveLoginInfo();
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("保存用户信息失败", e);
            }
        }

        private void CancelLogin(bool obj)
        {
            LoginTypeBaseModel curModel = GetCurLoginModel();
            curModel.CancelLogin();
        }

        public override void Cleanup()
        {
            base.Cleanup();
            // Drops every Messenger registration made for this instance in RegisterMessenger.
            Messenger.Default.Unregister(this);
        }
    }
}
