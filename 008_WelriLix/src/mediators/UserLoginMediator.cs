/*
 * Drives the login window. Login runs in two passes over XMPP. The first pass connects with the
 * typed name, looks up that user's record, stores its UserNo in userNo and logs out. The null-body
 * "_loginStatus" notification that follows starts the second pass with the UserNo, and the next
 * successful "_loginStatus" runs loginClient to prepare local data on a BackgroundWorker. The
 * flags isClose, canLogin and isCancelLogin decide whether a given notification is ignored,
 * retried or shown as an error. The mediator also runs the tray icon, the saved-user and
 * server-address lists, the checkbox rules and the border styles.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.DataAccess.XMPP;
using WelriLix.mvc.Common;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.Header;
using WelriLix.mvc.Common.Update;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.XMPP;
using WelriLix.Properties;
using WelriLix.proxys;
using WelriLix.agsXMPPNet.EventArg;
using FBrush = System.Windows.Media.Brush;
using SColor = System.Windows.Media.SolidColorBrush;
using Application = System.Windows.Application;
using MenuItem = System.Windows.Forms.MenuItem;
using XApplication = System.Windows.Application;

namespace WelriLix.mediators
{
    /// <summary>
    /// Receives the notifications named in LstNotification through RefreshUI and turns each into UI
    /// changes and XMPP proxy calls.
    /// </summary>
    public class UserLoginMediator : MediatorBase, IDisposable
    {
        #region 事件
        /// <summary>
        /// Raised from loginClient's progress handler once the user's local database and
        /// directories are ready.
        /// </summary>
        public delegate void LoginSuccessHandel();
        /// <summary>
        /// Raised after "_orgDataInitOk" closes the window; sender is this mediator and the args
        /// are null.
        /// </summary>
        public delegate void LoginClosedHandel(object sender,EventArgs e);


        public event LoginSuccessHandel LoginSuccess;

        public event LoginClosedHandel LoginClosed;

        #endregion

        #region 构造方法
        /// <summary>
        /// Registers under the key "UserLogin", which "_orgDataInitOk" later passes to
        /// RemoveMediator.
        /// </summary>
        public UserLoginMediator(UserLogin ui) : base("UserLogin", ui)
        {
            // userLoginUI must be set before initMenu, because initMenu binds userList through it.
            userLoginUI = _viewUI as UserLogin;
            initMenu();
        }
        #endregion

        #region 属性

        public UserLogin UI
        {
            get { return userLoginUI; }
        }

        #endregion

        #region 类变量
        /// <summary>
        /// 面板实例
        /// </summary>
        private UserLogin userLoginUI;
        /// <summary>
        /// Empty until the first-pass lookup stores the UserNo; RefreshUI uses empty versus set to
        /// tell the two login passes apart.
        /// </summary>
        string userNo = string.Empty;
        /// <summary>
        /// Set by the cancel button so ShowError skips the prompt for failures caused by the
        /// cancel; btConfirm_Click clears it.
        /// </summary>
        private bool isCancelLogin = false;
        bool isFirstLogin = false;
        /// <summary>
        /// True while a LoginOut started here is pending, so the null-body "_loginStatus" it
        /// produces is ignored rather than reported as a failure.
        /// </summary>
        private bool isClose = false;
        /// <summary>
        /// Set only when the first-pass lookup succeeds; the next null-body "_loginStatus" then
        /// starts the second pass instead of reporting an error.
        /// </summary>
        bool canLogin = false;
        //标识是否需要添加第三方服务器
        private bool _isServiceAddress;
        #endregion

        #region 功能方法

        /// <summary>
        /// Looks up the login user's record with FirstGetUserInfo as callback, passing
        /// !isFirstLogin as the third argument, so a first login with no current user passes false.
        /// </summary>
        private void FirstLogin()
        {
            string userName = XMPPServerProxy.Instance.GetLoginUser().UserName;
            bool isFirst = LoginUserHelper.GetInstance().IsFirstLogin(userName);
            if (isFirst && UserProxy.Instance.CurrentUser == null)
            {
                isFirstLogin = true;
            }
            System.Console.WriteLine("#####UserMediator::FirstLogin####isFirstLogin->" + isFirstLogin);
            string[] user = new string[] { userName };
            XMPPServerProxy.Instance.GetUserInfo(FirstGetUserInfo, user, !isFirstLogin);
        }

        //第一次查询 防止服务器关闭后再开启用户名改变问题
        private void FirstLogin1()
        {
            // Same lookup as FirstLogin, but always passes false, whatever the first-login state.
            string userNa = XMPPServerProxy.Instance.GetLoginUser().UserName;
            System.Console.WriteLine("#####UserMediator::FirstLogin####isFirstLogin->" + isFirstLogin);
            string[] user = new string[] { userNa };
            XMPPServerProxy.Instance.GetUserInfo(FirstGetUserInfo, user, false);
        }

        /// <summary>
        /// 初次登陆获取当前用户的信息
        /// </summary>
        /// <param name="arg"></param>
        void FirstGetUserInfo(XmppIqReturnEventArgs arg)
        {
            // Runs as the XMPP reply callback for the user-info lookup.
            System.Console.WriteLine("#UserLoginMediator 148##status->" + arg.Status + " ,isFirstLogin->" + isFirstLogin);
            switch (arg.Status)
            {
                case IqReceiveStatus.接收成功:
                    {
                        // The first user in the returned list is taken as the one that just logged
                        // in.
                        List<User> userList = arg.UserState as List<User>;
                        User u = userList.First();
                        userNo = u.UserNo;
                        // isClose suppresses the error for the logout below, and canLogin tells
                        // RefreshUI to reconnect when that logout is reported.
                        isClose = true;
                        canLogin = true;
                        XMPPServerProxy.Instance.LoginOut();
                        WelriLix.PlainObject.XMPP.UserData user = XMPPServerProxy.Instance.GetLoginUser();
                        // From here the stored login user carries the UserNo instead of the typed
                        // name, and the second pass reads it back.
                        user.UserName = u.UserNo;
                    }
                    break;
                // Any other status counts as a failed lookup: the prompt is shown and the
                // connection is closed.
                default:
                    // The reply arrives on the XMPP thread; the error is shown on the UI thread.
                    DispatcherHelper.Invoke(new Action(() =>
                    {
                        ShowError("登录失败，请稍候重试！");
                        isClose = true;
                        XMPPServerProxy.Instance.LoginOut();
                    }));
                    break;
            }
        }
        
        /// <summary>
        /// 处理登录通知
        /// </summary>
        /// <param name="action"></param>
        public override void RefreshUI(INotification action)
        {
            // The cases handle the same six names that LstNotification returns.
            switch (action.GetNotificationType())
            {
                case "_loginStatus":
                    {
                        if (action.GetBody() != null)  //登录验证成功登录客户端
                        {
                            // An empty userNo means this is the first-pass connection, so only the
                            // UserNo lookup runs and loginClient waits.
                            if (string.IsNullOrEmpty(userNo))
                            {
                                FirstLogin1();
                            }
                            else
                            {
                                // Clearing isClose lets a later failure notification reach
                                // ShowError.
                                isClose = false;
                                WelriLix.PlainObject.XMPP.UserData user = action.GetBody() as WelriLix.PlainObject.XMPP.UserData;
                                loginClient(user);
                            }
                        }
                        else  //退出时输入正确的帐号和密码登陆之后还会收到一条消息，在这里判断并关闭连接
                        {
                            if (canLogin)
                            {
                                // canLogin is cleared first, so only one reconnect follows each
                                // successful lookup.
                                canLogin = false;
                                var u = XMPPServerProxy.Instance.GetLoginUser();
                                // Reconnects with the UserNo now stored in the login user's
                                // UserName, keeping the login name, password and checkbox flags.
                                // Null flags become false.
                                LoginConfirm(u.LoginName, u.UserName, u.PassWord, u.IsSave ?? false, u.IsAuto ?? false);
                            }
                            else
                            {
                                // The null body was caused by a LoginOut started here, so it is
                                // not shown.
                                if (isClose) return;
                                ShowError("登录失败，请稍候重试！");
                                isClose = true;
                                XMPPServerProxy.Instance.LoginOut();
                            }
                        }
                    }
                    break;
                // Re-enables the confirm button so the user can try again.
                case "LoginTimeOut":    //登录超时
                    ShowError("连接服务器失败或者超时，请稍后登录。", LoginStatus.ConnectServerError);
                    UI.btConfirm.IsEnabled = true;
                    WelriLix.proxys.XMPPServerProxy.Instance.LoginOut();
                    break;
                // The notification body is shown as the message text.
                case "UpdateError":
                    ShowError(action.GetBody().ToString(), LoginStatus.ConnectServerError);
                    UI.btConfirm.IsEnabled = true;
                    isClose = true;
                    WelriLix.proxys.XMPPServerProxy.Instance.LoginOut();
                    break;
                case "_socketError":
                    {
                        isClose = true;
                        ShowError("连接服务器失败或者超时，请稍后登录。", LoginStatus.ConnectServerError);
                        XMPPServerProxy.Instance.LoginOut();
                        break;
                    }
                // Uses the server's error text when the body is a LoginAuthErrorInfo with a
                // message, and the default wrong-name-or-password text otherwise.
                case "_authError":
                    {
                        string str = "用户名或密码错误，请重新输入。";
                        var status = action.GetBody() as LoginAuthErrorInfo;
                        if (status != null && !string.IsNullOrEmpty(status.ErrorMessage))
                        {
                            str = status.ErrorMessage;
                        }

                        ShowError(str);
                        isClose = true;
                        XMPPServerProxy.Instance.LoginOut();
                        break;
                    }
                // Handled once the organisation data has loaded after login.
                case "_orgDataInitOk":
                    // Unhooked first, because UiOnClosed shuts the application down and Close
                    // below would otherwise end it.
                    UI.Closed -= UiOnClosed;
                    facde.RemoveMediator(Key);
                    userLoginUI.Close();
                    userLoginUI = null;
                    // userLoginUI is already null here, so handlers of LoginClosed must not use
                    // the UI property.
                    if (LoginClosed != null)
                        LoginClosed(this, null);
                    break;
                   
            }
        }

        /// <summary>
        /// Error styling defaults to PasswordError, so only the password border turns red unless
        /// the caller passes another status.
        /// </summary>
        private void ShowError(string str, LoginStatus loginStatus = LoginStatus.PasswordError)
        {
            if (!isCancelLogin)
            {
                ShowPrompt(new LoginResult { LoginStatus = loginStatus, StrResult = str }, Visibility.Visible);
            }
            // Always hides the busy panel and calls UnLogin, even when the prompt is suppressed
            // after a cancel.
            SetLoginingStatus(false);
            UnLogin();
        }

        /// <summary>
        /// Cached border states let ChangeUserBorderStatus and ChangePwdBorderStatus change a brush
        /// only when the state flips; both start true.
        /// </summary>
        private bool isUserBorderNormal = true;
        private bool isPasswordBorderNormal = true;
        //存储服务器地址
        private ObservableCollection<AddressInfo> addressItems = new ObservableCollection<AddressInfo>();

        /// <summary>
        /// 初始化系统菜单
        /// </summary>
        void initMenu()
        {
            // Runs from the constructor: builds the tray icon with open and exit items and wires
            // the window's close and clear-list events.
            UI.notifyIcon = new System.Windows.Forms.NotifyIcon();
            UI.notifyIcon.Icon = Resources.offline;
            UI.notifyIcon.Visible = true;
            System.Windows.Forms.MenuItem open = new System.Windows.Forms.MenuItem("打开主面板");
            open.Click += new EventHandler(openmain_Click);
            System.Windows.Forms.MenuItem exit = new System.Windows.Forms.MenuItem("退出");
            exit.Click += new EventHandler(exit_Click);
            MenuItem[] childen = new MenuItem[] { open, exit };
            // userList already exists here, since field initializers run before the constructor
            // body.
            userLoginUI.txtUserName.ItemsSource = userList;
            //绑定菜单事件
            UI.notifyIcon.ContextMenu = new System.Windows.Forms.ContextMenu(childen);
            UI.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(notifyIcon_MouseDoubleClick);
            // Closing the login window ends the whole application until "_orgDataInitOk" removes
            // this handler.
            UI.Closed += UiOnClosed;
            UI.ClearServerAddress += UiOnClearServerAddress;
            UI.ClearLoginUser += UiOnClearLoginUser;
        }

        /// <summary>
        /// The entry stays in the drop-down unless LoginUserHelper confirms it removed the saved
        /// user, in which case a dialog reports the failure.
        /// </summary>
        private void UiOnClearLoginUser(LoginUserData data)
        {
            bool removeResult = LoginUserHelper.RemoveUser(data.UserName);
            if (removeResult)
            {
                userList.Remove(data);
            }
            else
            {
                ShowDialog("移除登录历史记录失败。","提示");
            }
        }

        /// <summary>
        /// Anything that is not an AddressInfo is ignored.
        /// </summary>
        private void UiOnClearServerAddress(object o)
        {
            AddressInfo info = o as AddressInfo;
            if (info == null)
            {
                return;
            }
            // The drop-down removal is queued on the dispatcher, while the stored address is
            // removed at once.
            WelriLix.mvc.Common.ClassInfo.DispatcherHelper.BeginInvoke(new Action(() =>
            {
                addressItems.Remove(info);
            }));
            LocalSettingProxy localSettingProxy = facde.GetProxy("LocalSettingProxy") as LocalSettingProxy;
            localSettingProxy.RemoveAddressAndPort(info.Address);
        }

        /// <summary>
        /// Any close of the window, including the title-bar button, shuts down the application.
        /// </summary>
        private void UiOnClosed(object sender, EventArgs eventArgs)
        {
            Application.Current.Shutdown();
        }


        /// <summary>
        /// 处理鼠标双击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void notifyIcon_MouseDoubleClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Only a left double-click restores the window.
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                OpenLoginWindow();
            }
        }

        /// <summary>
        ///  处理退出菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void exit_Click(object sender, EventArgs e)
        {
            // Cleanup errors are swallowed so Shutdown is always reached.
            try
            {
                UnLogin(); //注销当前登录用户
                UI.notifyIcon.Dispose();
                XMPPServerProxy.Instance.LoginOut();
            }
            catch
            {
            }
            Application.Current.Shutdown();
        }

        /// <summary>
        /// 处理退出恢复前台菜单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void openmain_Click(object sender, EventArgs e)
        {
            OpenLoginWindow();
        }

        /// <summary>
        /// Shows, un-minimises and brings the login window to the front.
        /// </summary>
        private void OpenLoginWindow()
        {
            userLoginUI.Visibility = Visibility.Visible;
            userLoginUI.WindowState = WindowState.Normal;
            userLoginUI.Activate();
        }

        /// <summary>
        /// Calls IsUserLogin.UnLogin with App.SystemMutex only when the user-name box holds text.
        /// </summary>
        private void UnLogin()
        {
            string uName = UI.txtUserName.Text.Trim();
            if (!string.IsNullOrEmpty(uName))
            {
                IsUserLogin isUserLogin = new IsUserLogin();
                isUserLogin.UnLogin(App.SystemMutex);
            }
        }


        private void SetLoginingStatus(bool isLogining)
        {
            // Runs through DispatcherHelper.Invoke because callers include XMPP callbacks and
            // notifications.
            DispatcherHelper.Invoke(new Action(() =>
            {
                if (isLogining)
                {
                    userLoginUI.dpnlLogining.Visibility = Visibility.Visible;
                }
                else
                {
                    userLoginUI.dpnlLogining.Visibility = Visibility.Collapsed;
                }
            }));
        }

        /// <summary>
        /// Second-pass step: prepares the user's local data off the UI thread and raises
        /// LoginSuccess when it is done.
        /// </summary>
        private void loginClient(WelriLix.PlainObject.XMPP.UserData user)
        {
            // Without the facade the LocalSettingProxy cannot be fetched, so nothing is done.
            if (facde == null)
                return;
            LocalSettingProxy px = facde.GetProxy("LocalSettingProxy") as LocalSettingProxy;
            bool? isSave = false;
            bool? isAuto = false;
            // Invoke is synchronous, so isSave and isAuto hold the checkbox values before the
            // worker starts. The cancel button is disabled, so the login can no longer be
            // cancelled.
            DispatcherHelper.Invoke(new Action(() =>
            {
                userLoginUI.btnCancelLogin.IsEnabled = false; 
                userLoginUI.tbLoginInfo.Text = "连接建立成功，正在初始化...";
                isSave = userLoginUI.cbIsSave.IsChecked;
                isAuto = userLoginUI.cbAutomatism.IsChecked;
                // If either checkbox is indeterminate, both are forced to false in the captured
                // values and on screen.
                if (!isSave.HasValue || !isAuto.HasValue)
                {
                    isSave = false;
                    isAuto = false;
                    userLoginUI.cbIsSave.IsChecked = false;
                    userLoginUI.cbAutomatism.IsChecked = false;
                }
            }));
            // Progress codes carry the result: 0 means success and raises LoginSuccess, 1 means
            // failure and shows an error.
            BackgroundWorker back = new BackgroundWorker();
            back.WorkerReportsProgress = true;
            back.DoWork += (sender, args) =>
            {
                try
                {
                    // If the user's SQLite file cannot be copied, the worker reports failure, logs
                    // out and stops.
                    bool createDb = LoginUserHelper.CopySqliteFile(user.UserName);
                    if (!createDb)
                    {
                        back.ReportProgress(1);
                        XMPPServerProxy.Instance.LoginOut();
                        return;
                    }
                    AppInitProxy app = AppInitProxy.Instance;
                    UpdateHelper.UpdateDb();
                    // Sets the current user number before the header directories are built from
                    // it.
                    UserProxy.Instance.CurrentUserNo = user.UserName;
                    //登录成功后为当前登录用户建立头像存储路径
                    LoginUserHelper.CreateHeaderDirectory(UserProxy.Instance.CurrentUserNo, out HeaderManage.DownloadDir, out HeaderManage.NomalDir, out HeaderManage.Size100Dir, out HeaderManage.Size50Dir);
                    px.LastLoginUserName = user.LoginName;
                    app.IsAutoLogin = user.IsAuto.Value;
                    app.IsRememberPwd = user.IsSave.Value;
                    // Success is reported before the login record is saved and logged.
                    back.ReportProgress(0);
                    // The record stores the checkbox values captured above, while the AppInitProxy
                    // flags come from the UserData flags.
                    LoginUserHelper.SaveLoginUser(user.LoginName, user.UserName, user.PassWord, isSave.Value.ToString(), isAuto.Value.ToString());
                    LogHelper.SaveLogInfo(GetType(), "#loginClient" + String.Format("用户{0}登录成功", user.UserName), LogHelper.LogLevel.INFO);
                }
                catch (Exception e)
                {
                    // Any failure in setup is logged, reported as code 1 and followed by logout.
                    LogHelper.SaveLogInfo(GetType(), "loginClient: " + e.ToString(), LogHelper.LogLevel.INFO);
                    back.ReportProgress(1);
                    XMPPServerProxy.Instance.LoginOut();

                }
            };
            back.ProgressChanged += (sender, args) =>
            {
                switch (args.ProgressPercentage)
                {
                    case 0:
                        if (LoginSuccess != null)
                            LoginSuccess();
                        break;
                    // LoginStatus.Normal resets both borders, since this failure is not about the
                    // name or password.
                    case 1:
                        string msg = "加载用户数据失败，请确认当前系统用户权限。";
                        ShowError(msg, LoginStatus.Normal);
                        break;
                    default:
                        break;
                }
            };
            back.RunWorkerAsync();
        }

        /// <summary>
        /// Sets MyXmppObject.Userdirectorypath from the directory LoginUserHelper returns for
        /// userNo.
        /// </summary>
        private void LoadUserDirectoryPath(string userNo)
        {
            MyXmppObject.Userdirectorypath = LoginUserHelper.GetInstance().GetUserDirectoryPath(userNo);
        }

        #endregion

        #region 面板初始化

        /// <summary>
        /// The order matters: LoadUserInfo fills userList before ShowLastUserInfo counts its items,
        /// and LoadAddressInfo fills the server box before an auto-login checks it.
        /// </summary>
        protected override void InitUI()
        {
            userLoginUI.btConfirm.Click += btConfirm_Click;
            userLoginUI.cbIsSave.Checked += this.cbIsSave_Checked;
            userLoginUI.cbIsSave.Unchecked += cbIsSave_Unchecked;
            userLoginUI.cbAutomatism.Checked += cbAutomatism_Checked;
            userLoginUI.btnCancelLogin.Click += btnCancelLogin_Click;
            //添加Text Change 清除登录样式
            userLoginUI.txtPasswordBox.PasswordChanged += txtPasswordBox_PasswordChanged;
            userLoginUI.txtUserName.AddHandler(TextBox.TextChangedEvent, new RoutedEventHandler(MyTextChanged));
            userLoginUI.KeyDown += userLoginUI_KeyDown;
            LoadUserInfo();
            LoadAddressInfo();
            ShowLastUserInfo();
            userLoginUI.btnAlterAddress.Click += BtnAlterAddressOnClick;
        }
        /// <summary>
        /// 更改服务器地址按钮单击事件，如果为服务器地址，那么将，其它服务器显示，反之…
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void BtnAlterAddressOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Toggles the address box. If it is visible, _isServiceAddress is false, so false is
            // passed, the box hides and the flag becomes true; the next click shows it again.
            SetAlterServiceAddressVisible(_isServiceAddress);
        }

        /// <summary>
        /// Replaces addressItems with a new collection built from the stored server list and shows
        /// the stored third-party server as the current text.
        /// </summary>
        private void LoadAddressInfo()
        {
            List<string> serverAddress = LocalSettingProxy.GetInstance().ServerIpAddressItems;
            addressItems = new ObservableCollection<AddressInfo>();
            foreach (var s in serverAddress)
            {
                addressItems.Add(new AddressInfo
                {
                    Address = s
                });
            }
            userLoginUI.txtServerAddress.ItemsSource = addressItems;
            {
                string thridAdress = LocalSettingProxy.GetInstance().ThirdServer;
                userLoginUI.txtServerAddress.Text = thridAdress;
                // With no stored address, the address box is shown so the user can enter one.
                if (string.IsNullOrEmpty(thridAdress))
                {
                    SetAlterServiceAddressVisible(true);
                    return;
                }
                else
                {
                    SetAlterServiceAddressVisible(false);
                }
            }

        }

        private void SetAlterServiceAddressVisible(bool isVisible)
        {
            // Holds the inverse of the box's visibility, which BtnAlterAddressOnClick passes back
            // to flip it.
            _isServiceAddress = !isVisible;
            // The Tag gets the inverse as the string "True" or "False".
            userLoginUI.btnAlterAddress.Tag = isVisible ? "False" : "True";
            userLoginUI.txtServerAddress.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Pressing Enter anywhere in the window runs the full LoginConfirm, skipping the setup
        /// btConfirm_Click does first.
        /// </summary>
        private void userLoginUI_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                LoginConfirm();
            }
        }

        /// <summary>
        /// Any edit of the user name clears only the user-name error border.
        /// </summary>
        void MyTextChanged(object sender, RoutedEventArgs args)
        {
            SetLoginStatus(LoginStatus.UserNormal);
        }

        void txtPasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            SetLoginStatus(LoginStatus.PasswordNormal);
        }

        void btnCancelLogin_Click(object sender, RoutedEventArgs e)
        {
            // Ignored once loginClient has disabled the button.
            if (!userLoginUI.btnCancelLogin.IsEnabled)
            {
                return;
            }
            IsUserLogin isUserLogin = new IsUserLogin();
            isUserLogin.UnLogin(App.SystemMutex);
            // Set before LoginOut so the failure notifications that follow do not show a prompt.
            isCancelLogin = true;
            XMPPServerProxy.Instance.LoginOut();
            userLoginUI.IsEnabled = false;
            SetLoginingStatus(false);
            // Shows the status text with an empty message and Normal styling, so both borders
            // reset.
            ShowPrompt(new LoginResult { LoginStatus = LoginStatus.Normal }, Visibility.Visible);
            userLoginUI.IsEnabled = true;
        }

        /// <summary>
        /// With saved users and a remembered last name, fills that name and its saved details, then
        /// logs in at once if auto-login is checked.
        /// </summary>
        private void ShowLastUserInfo()
        {
            if (userLoginUI.txtUserName.Items.Count > 0)
            {
                string name = LocalSettingProxy.GetInstance().LastLoginUserName;
                if (string.IsNullOrEmpty(name))
                {
                    return;
                }
                // The window's own text-changed handler is detached while the text is set, so only
                // LoadCurUserInfo fills the fields. MyTextChanged is a separate handler and still
                // runs.
                userLoginUI.txtUserName.RemoveHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(userLoginUI.txtUserName_TextChanged));
                userLoginUI.txtUserName.Text = name;
                userLoginUI.LoadCurUserInfo(name);
                userLoginUI.txtUserName.AddHandler(TextBox.TextChangedEvent, new TextChangedEventHandler(userLoginUI.txtUserName_TextChanged));
                
                if (userLoginUI.cbAutomatism.IsChecked != null && userLoginUI.cbAutomatism.IsChecked.Value)
                {
                    LoginConfirm();
                }
            }
        }

        private void LoadUserInfo()
        {
            try
            {
                // Cleared first so repeated loads leave no duplicates. A failure is logged and
                // leaves the list partly filled.
                userList.Clear();
                List<LoginUserData> userSates = LoginUserHelper.GetInstance().GetAllUserList();
                if (userSates != null)
                {
                    foreach (var s in userSates)
                    {
                        userList.Add(s);
                    }
                }
            }
            catch (Exception err)
            {
                LogHelper.WriteLog(GetType(),"加载本机登录过的用户失败：" + err);
            }
        }

        #endregion
        #region 登录验证

        /// <summary>
        /// Builds UserData with UserName set to userNo and LoginName set to userName. Pass one
        /// sends the typed name as both; pass two sends the UserNo.
        /// </summary>
        public void ConnectServer(string userName, string userNo, string password, bool? isSave, bool? isAuto, bool isFirst)
        {
            WelriLix.PlainObject.XMPP.UserData user = new WelriLix.PlainObject.XMPP.UserData();
            user.UserName = userNo;
            user.PassWord = password;
            user.LoginName = userName;
            user.IsSave = isSave;
            user.IsAuto = isAuto;
            XMPPServerProxy xmppProxy = facde.GetProxy("XMPPServerProxy") as XMPPServerProxy;
            // On first use the proxy is registered with the facade and InitXmpp runs before Init.
            // Later calls only re-init it with the new user.
            if (xmppProxy == null)
            {
                xmppProxy = XMPPServerProxy.Instance;
                facde.RegistProxy(xmppProxy.Key, xmppProxy);
                xmppProxy.InitXmpp();
                xmppProxy.Init(user);
            }
            else
            {
                xmppProxy.Init(user);
            }
            // isFirst is true for pass one and false for pass two.
            xmppProxy.Login(isFirst);
        }

        private void ShowPrompt(LoginResult result, Visibility show = Visibility.Visible)
        {
            userLoginUI.txtLoginStatus.Visibility = show;
            // The message text goes into the status label's DataContext.
            userLoginUI.txtLoginStatus.DataContext = result.StrResult;
            SetLoginStatus(result.LoginStatus);
        }

        /// <summary>
        /// 设置登录验证状态，改变接口样式
        /// </summary>
        /// <param name="status"></param>
        private void SetLoginStatus(LoginStatus status)
        {
            // Normal and ConnectServerError reset both borders. The Error cases mark one or both
            // red, the Normal cases clear one, and any other status, such as ServiceAddressEmpth,
            // resets only the user-name border.
            switch (status)
            {
                case LoginStatus.Normal:
                case LoginStatus.ConnectServerError:
                    ChangeUserBorderStatus(true);
                    ChangePwdBorderStatus(true);
                    break;
                case LoginStatus.UserError:
                    ChangeUserBorderStatus(false);
                    break;
                case LoginStatus.PasswordError:
                    ChangePwdBorderStatus(false);
                    break;
                case LoginStatus.UserOrPasswordError:
                    ChangeUserBorderStatus(false);
                    ChangePwdBorderStatus(false);
                    break;
                case LoginStatus.UserNormal:
                    ChangeUserBorderStatus(true);
                    break;
                case LoginStatus.PasswordNormal:
                    ChangePwdBorderStatus(true);
                    break;
                default:
                    ChangeUserBorderStatus(true);
                    break;
            }
        }

        private void ChangeUserBorderStatus(bool isNormal)
        {
            // The brush is changed only when the state flips, and the brushes come from the
            // application resource keys shown.
            if (isNormal != isUserBorderNormal)
            {
                if (isNormal)
                {
                    userLoginUI.txtUserName.BorderBrush = (FBrush)Application.Current.Resources["userNameDefaultBorderBrush"];
                }
                else
                {
                    userLoginUI.txtUserName.BorderBrush = (FBrush)Application.Current.Resources["userNameErrorBorderBrush"];
                }
                isUserBorderNormal = isNormal;
            }
        }

        /// <summary>
        /// Same caching as ChangeUserBorderStatus, applied to the password box and its brushes.
        /// </summary>
        private void ChangePwdBorderStatus(bool isNormal)
        {
            if (isNormal != isPasswordBorderNormal)
            {
                if (isNormal)
                {
                    userLoginUI.txtPasswordBox.BorderBrush = (FBrush)Application.Current.Resources["passwordDefaultBorderBrush"];
                }
                else
                {
                    userLoginUI.txtPasswordBox.BorderBrush = (FBrush)Application.Current.Resources["passwordErrorBorderBrush"];
                }
                isPasswordBorderNormal = isNormal;
            }
        }

        /// <summary>
        /// 验证登录
        /// </summary>
        public void LoginConfirm()
        {
            // Stops before validation if no server address is entered.
            if (!CheckServiceAddress())
            {
                return;
            }

            string uName = UI.txtUserName.Text.Trim();
            string uPassword = UI.txtPasswordBox.Password;
            bool saveUser = UI.cbIsSave.IsChecked.Value;
            bool autoLogin = UI.cbAutomatism.IsChecked.Value;
            // Validate.LandVal checks the name and password first; any status other than Normal is
            // shown and ends the attempt.
            LoginResult result = Validate.LandVal(uName, uPassword);
            if (result.LoginStatus != LoginStatus.Normal)
            {

                ShowPrompt(result);
                return;
            }
            //修改Log输入地址
            AlterLogWriteAddress(uName);
            // Clearing userNo makes the next successful "_loginStatus" run the UserNo lookup
            // instead of loginClient.
            userNo = string.Empty;
            LoginConfirm(uName, uPassword, saveUser, autoLogin);
        }

        /// <summary>
        /// Saves a non-empty address as the third-party server and puts it at the top of the
        /// drop-down if no item has exactly that text.
        /// </summary>
        private bool CheckServiceAddress()
        {
            string thiredAddress = userLoginUI.txtServerAddress.Text.Trim();
            // An empty entry reopens the address box and shows a prompt.
            if (string.IsNullOrEmpty(thiredAddress))
            {
                SetAlterServiceAddressVisible(true);
                ShowPrompt(new LoginResult {LoginStatus = LoginStatus.ServiceAddressEmpth, StrResult = "请输入服务器地址！"});
                return false;
            }
            LocalSettingProxy proxy = LocalSettingProxy.GetInstance();
            proxy.ThirdServer = thiredAddress;
            if (!addressItems.ToList().Exists(m => m.Address == thiredAddress))
            {
                addressItems.Insert(0,new AddressInfo
                                         {
                                             Address = thiredAddress
                                         });
            }
            return true;
        }

        /// <summary>
        /// 修改Log4net文件输出地址
        /// </summary>
        /// <param name="userName">输出用户</param>
        private void AlterLogWriteAddress(string userName)
        {
            // Uses only the first appender, and only when it is a RollingFileAppender.
            var rep = log4net.LogManager.GetRepository();
            var apps = rep.GetAppenders();
            var fileApp = apps.FirstOrDefault() as log4net.Appender.RollingFileAppender;
            if (fileApp != null)
            {
                // For user "alice" the log folder becomes AppDirectory followed by log\alice\;
                // ActivateOptions applies the new path.
                fileApp.File = String.Format(@"{0}log\{1}\", LoginUserHelper.AppDirectory, userName);
                fileApp.ActivateOptions();
            }
        }

        /// <summary>
        /// 内部使用登录
        /// </summary>
        private void LoginConfirm(string userName, string password, bool isSave, bool isAuto)
        {
            // Pass one: connects with the typed name as both login name and user number, then
            // shows the busy panel.
            ConnectServer(userName, userName, password, isSave, isAuto, true);
            SetLoginingStatus(true);
        }

        /// <summary>
        /// Source of the user-name drop-down, bound in initMenu and filled by LoadUserInfo.
        /// </summary>
        private ObservableCollection<LoginUserData> userList = new ObservableCollection<LoginUserData>();   //绑定用户列表   

        /// <summary>
        /// Pass two: sets the user directory, then checks App.SystemMutex for this UserNo before
        /// reconnecting.
        /// </summary>
        private void LoginConfirm(string userName, string userNo, string password, bool issave = false, bool isauto = false)
        {
            LoadUserDirectoryPath(userNo);
            isClose = false;
            // A status other than Normal stops pass two; the busy panel is hidden and the result
            // is shown.
            LoginResult result = Validate.CheckUserIsLogin(userNo, ref App.SystemMutex);
            if (result.LoginStatus == LoginStatus.Normal)
            {
                ConnectServer(userName, userNo, password, issave, isauto, false);
                return;
            }

            SetLoginingStatus(false);
            ShowPrompt(result);
        }
        private void btConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Resets the cancel state and re-enables cancelling before the new attempt.
            isCancelLogin = false;
            userLoginUI.btnCancelLogin.IsEnabled = true;
            userLoginUI.tbLoginInfo.Text = "登录中...";
            LoginConfirm();
        }

        private void cbAutomatism_Checked(object sender, RoutedEventArgs e)
        {
            bool? isAuto = userLoginUI.cbAutomatism.IsChecked;
            if (!isAuto.HasValue)
            {
                userLoginUI.cbAutomatism.IsChecked = false;
                return;
            }
            // Checking auto-login also checks save-password.
            if (isAuto.Value)
            {
                userLoginUI.cbIsSave.IsChecked = true;
            }
        }

        /// <summary>
        /// An indeterminate save box resets both boxes to false.
        /// </summary>
        private void cbIsSave_Checked(object sender, RoutedEventArgs e)
        {
            bool? isSave = userLoginUI.cbIsSave.IsChecked;
            if (!isSave.HasValue)
            {
                userLoginUI.cbIsSave.IsChecked = false;
                userLoginUI.cbAutomatism.IsChecked = false;
                return;
            }
            if (!isSave.Value)
            {
                userLoginUI.cbAutomatism.IsChecked = false;
            }
        }

        /// <summary>
        /// Unchecking save-password also unchecks auto-login.
        /// </summary>
        private void cbIsSave_Unchecked(object sender, RoutedEventArgs e)
        {
            bool? isSave = userLoginUI.cbIsSave.IsChecked;
            if (!isSave.HasValue)
            {
                userLoginUI.cbIsSave.IsChecked = false;
                return;
            }
            if (!isSave.Value)
            {
                userLoginUI.cbAutomatism.IsChecked = false;
            }
        }


        #endregion

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // Exceptions during cleanup are swallowed, and a second call returns early because
            // _viewUI is then null.
            try
            {
                if (_viewUI == null)
                    return;
                // userLoginUI is re-read from _viewUI because "_orgDataInitOk" may already have
                // set it to null.
                userLoginUI = _viewUI as UserLogin;
                UI.notifyIcon.Visible = false;
                UI.notifyIcon.Dispose();
                UI.notifyIcon = null;
                userLoginUI.btConfirm.Click -= btConfirm_Click;
                userLoginUI.KeyDown -= userLoginUI_KeyDown;
                userLoginUI.gifImage.Dispose();
                LoginUserHelper.GetInstance().Dispose();
                _facde = null;
                // Bindings are cleared before _viewUI is set to null, because the call reads it.
                System.Windows.Data.BindingOperations.ClearAllBindings(_viewUI as Window);
                _viewUI = null;
                // Forces a collection and waits for finalizers after the view references are
                // dropped.
                System.GC.Collect();
                System.GC.WaitForPendingFinalizers();

            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// 需要接收的通知消息列表
        /// </summary>
        public override List<string> LstNotification()
        {
            // These names must match the cases in RefreshUI.
            List<string> lst = new List<string>
                                   {
                                       "_loginStatus",
                                       "_socketError",
                                       "LoginTimeOut",
                                       "_authError",
                                       "_orgDataInitOk",
                                       "UpdateError"
                                   };
            return lst;
        }
   }
}
