using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Documents;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Views;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Login;
using WelriLix.Entities;
using WelriLix.messagemanager;
using WelriLix.mvc;
using WelriLix.mvc.Common;
using WelriLix.mvc.Common.ChatDir;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.Dialog;
using WelriLix.mvc.mediators;
using WelriLix.mvc.mediators.AppCenter;
using WelriLix.mvc.mediators.main;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MessageParam;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Service;
using WelriLix.Theme;
using WelriLix.ViewModels;
using WelriLix.ViewModels.MainDiscuss;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.Views.MainDiscuss;
using WelriLix.Views.ChatHistory;
using WelriLix.ViewModels.Common;
using agsXMPP.protocol.client;
using UpdateDetection.Model;
using WelriLix.ViewModels.Notice;
using WelriLix.Views.Notice;
using UpdateDetection;
using WelriLix.mvc.Common.Update;
using agsXMPP;
using WelriLix.mvc.Common.Meeting;
using WelriLix.Services;
using WelriLix.ViewModels.Live;
using WelriLix.Views.Live;

using agsXMPP.protocol.iq.roster;
using WelriLix.ViewModels.ChatHistory;
using WelriLix.PlainObject.Live;
using WelriLix.Common.Chat;
using Json_PersionInOrOutMetting__Result = WelriLix.PlainObject.Live.Json_PersionInOrOutMetting_Result;

namespace WelriLix.mediators
{
    /// <summary>
    /// MainWindow mediator
    /// </summary>
    public class MainWindowMediator : MediatorBase, IDisposable
    {
        public delegate void OrgTreeMenuItemClick(int action, object param);
        public delegate void ReadMessageAndShow(Message msg, string target);

        /// <summary>
        /// Main Widnow
        /// </summary>
        private MainWindow1 _UI;
        private PopWindowMangerProxy _popWindowMangerProxy;
        private IntPtr _mainHandle;
        private bool _tag;
        private List<IHasMessage> _listMessageInCatche = new List<IHasMessage>();


        #region FlashWindow

        [DllImport("user32.dll")]
        public static extern bool FlashWindow(IntPtr hWnd, bool WinkIf);


        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern IntPtr SetActiveWindow(IntPtr hWnd);

        #endregion

        #region private variable
        /// <summary>
        /// 用户列表CollectionViewSource，在修改SortDescription时修改此处
        /// </summary>
        private System.Windows.Data.CollectionViewSource userGroup = new System.Windows.Data.CollectionViewSource();
        private System.Windows.Data.CollectionViewSource project = new System.Windows.Data.CollectionViewSource();

        #endregion

        #region public variable

        public String succssImagePath = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/Right.png";
        private string APP_WHITE_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Ico/shadeImg.ico";
        #endregion private variable

        private bool isDisconnect = true;
        private bool isShowPopWindow = false;

        private Dictionary<string, Window> _openLiveWindows = new Dictionary<string, Window>();
        private List<string> _listNotification;
        private string exitDiscussName = string.Empty;
        public MainWindowMediator(MainWindow1 ui)
            : base(MediatorNameTypeEnum.MainWindow.ToString(), ui)
        {
            _UI = _viewUI as MainWindow1;
            // Each handler is registered on Messenger.Default under its own token. Dispose removes
            // all of them.
            Messenger.Default.Register<ShowMessageResultParam>(this, MessengerTokenEnum.ShowMessageByUi, ShowMessage);
            Messenger.Default.Register<ShowMessageResultParam>(this, MessengerTokenEnum.DisplayDialogByUi, ShowMessageResult);
            Messenger.Default.Register<ExitDiscussHintParam>(this, MessengerTokenEnum.ExitDiscussWindowShow, ExitDiscussHint);
            Messenger.Default.Register<string>(this, MessengerTokenEnum.OpenWorkAssistView, OpenWorkAssistView);
            Messenger.Default.Register<string>(this, MessengerTokenEnum.OpenCreateLiveView, OpenCreateLiveView);
            Messenger.Default.Register<Json_OneMettingInfo>(this, MessengerTokenEnum.OpenEditLiveView, OpenEditLiveView);
            Messenger.Default.Register<LiveMessageParam>(this, MessengerTokenEnum.OpenLiveMain, OpenLiveMainView);
        }

        /// <summary>
        /// getui
        /// </summary>
        /// <returns></returns>
        public MainWindow1 getUI()
        {
            return _UI;
        }

        /// <summary>
        /// The list is built on the first call, and the same instance is returned afterwards. It
        /// extends the base list with the notification names handled in RefreshUI.
        /// </summary>
        public override List<string> LstNotification()
        {
            if (_listNotification == null)
            {
                List<string> list = base.LstNotification();
                list.Add("_promptMsgByUI");
                list.Add("_refreshUserInfo");
                list.Add("_showUserInfo");
                list.Add("_writeHistory");
                list.Add("_openDiscussWindow");
                list.Add("OpenChatWindow");
                list.Add("OpenGroupWindow");
                list.Add("OpenReceiveNoticeWindow");
                list.Add("_openMessageManager");
                list.Add("QuickReplyMainNavigation");
                list.Add("_exitDiscuss");
                list.Add("_otherAddressLogin");
                list.Add("_isWindowTop");
                list.Add("_isAutoHideWindow");
                list.Add("OpenMessageBoxWindows");
                list.Add("_orgDataUpdateOk");
                list.Add("_socketError");
                list.Add("_authError");
                list.Add("OnLineUpdate");
                list.Add("UserHeaderChanged");
                list.Add("OpenAboutWindow");
                list.Add("ProjectGroupTalking");
                _listNotification = list;
            }
            return _listNotification;
        }

        /// <summary>
        /// base.RefreshUI runs first for every notification. Dispatch uses the string form of the
        /// notification type, so each case label must match a name exactly as spelled.
        /// </summary>
        public override void RefreshUI(INotification action)
        {
            base.RefreshUI(action);
            switch (action.GetNotificationType().ToString())
            {
                case "_promptMsgByUI":
                    PromptMsg(action.GetBody().ToString());
                    break;
                case "_refreshUserInfo":
                    refreshMyInfo(action.GetBody());
                    break;
                case "_orgDataUpdateOk":
                    // Message reading is switched on before the user info reload is requested.
                    XMPPServerProxy.Instance.IsReadMessage = true;
                    SendNotification(NotificationsEnum.loadUserInfo, proxys.UserProxy.Instance.CurrentUserNo);
                    break;
                case "_showUserInfo":
                    showUserInfo(action.GetBody().ToString());
                    break;
                case "_writeHistory":
                    break;
                case "_openDiscussWindow":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.DiscussionGroupTalk);
                    break;
                case "ProjectGroupTalking":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.ProJectGroupTalk);
                    break;
                case "OpenChatWindow":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.ChatTalk);
                    break;
                case "OpenGroupWindow":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.GroupTalk);
                    break;
                case "OpenReceiveNoticeWindow":
                    CreateRecevieNoticeWindow(action.GetBody());
                    break;
                case "_openMessageManager":
                    OpenMessageManager(action.GetBody() as ShowMessageRecordArgs);
                    break;
                case "QuickReplyMainNavigation":
                    // OpenSystemSet returns true on both of its paths, so this always runs. The
                    // worker waits about 100 ms and then posts to the dispatcher.
                    // QuickReplyNavigation is therefore sent on the UI thread after this handler
                    // has returned, and after the settings window has been shown and its mediator
                    // registered.
                    if (OpenSystemSet())
                    {
                        System.Threading.ThreadPool.QueueUserWorkItem(delegate
                          {
                              System.Threading.Thread.Sleep(100);
                              this.getUI().Dispatcher.BeginInvoke(new Action(delegate()
                              {
                                  SendNotification(NotificationsEnum.QuickReplyNavigation);
                              }));
                          });
                    }
                    break;
                case "_exitDiscuss":
                    ExitDiscussGroup(action.GetBody() as GroupInfoModelBase);
                    break;
                case "_otherAddressLogin":
                    OtherAddressLogin();
                    break;
                case "_isWindowTop":
                    SetWindowIsTop();
                    break;
                case "_isAutoHideWindow":
                    _UI.UpdateIsAutoHideWindo();
                    break;
                case "OpenMessageBoxWindows":
                    btnMessageBox_Click(null, null);
                    break;
                case "_socketError":
                    break;
                case "LoginTimeOut"://连接服务失败。
                    WelriLix.Common.LogHelper.SaveLogInfo(GetType(), "#310#某些重要数据获取超时或失败# connected?" + XMPPServerProxy.Instance.IsConnected() + ",name=" + XMPPServerProxy.Instance.GetLoginUser().UserName, LogHelper.LogLevel.Error);
                    // The session is logged out first. The prompt appears only when IsAutoConnect
                    // is false.
                    XMPPServerProxy.Instance.LoginOut();
                    if (XMPPServerProxy.Instance.IsAutoConnect == false)
                    {
                        PromptMsg("连接服务器失败或超时，请稍后登录。");
                    }
                    break;
                case "_authError"://登录失败，您的密码可能已经被修改，请重新登录。
                    // This default text is replaced only when the body is a LoginAuthErrorInfo
                    // carrying a non-empty message. The prompt is shown before the application is
                    // shut down with exit code -1.
                    string errorMessage = "登录失败，您的密码可能已经被修改，请重新登录。";
                    LoginAuthErrorInfo loginAuthErrorInfo = action.GetBody() as LoginAuthErrorInfo;
                    if (loginAuthErrorInfo != null && !string.IsNullOrEmpty(loginAuthErrorInfo.ErrorMessage))
                    {
                        errorMessage = loginAuthErrorInfo.ErrorMessage;
                    }
                    PromptMsg(errorMessage);
                    Application.Current.Shutdown(-1);
                    break;
                case "OnLineUpdate":
                    OnLineUpdate();
                    break;
                case "UserHeaderChanged":
                    // Header changes for other users return here. Only the signed-in user's own
                    // picture is refreshed.
                    if (action.GetBody().ToString() != proxys.UserProxy.Instance.CurrentUser.UserNo)
                    {
                        return;
                    }
                    this._UI.imgHeader.Source = WelriLix.mvc.proxys.UserIconProxy.Instance.GetUserFrame(proxys.UserProxy.Instance.CurrentUser.UserNo, UserState.Online);
                    break;
                case "OpenAboutWindow":
                    MiAboutOnClick(null, null);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 机构、组织信息加载完成
        /// </summary>
        private void OrganOk()
        {
            ChatProcess2.TempSaveDir = proxys.UserProxy.Instance.GetUserTempFileDirectory();
            ChatProcess2.FileSaveDir = proxys.UserProxy.Instance.GetReceiveFileDirectory();
            ChatProcess2.ImageSaveDir = proxys.UserProxy.Instance.GetReceiveImageDirectory();
            ChatProcess2.SmallImageDir = proxys.UserProxy.Instance.GetSmallImageDirectory();
            ChatProcess2.VoiceSaveDir = proxys.UserProxy.Instance.GetReceiveVoiceImageDirectory();

            _popWindowMangerProxy = _facde.GetProxy(NotificationNameEnum.PopWindowMangerProxy) as PopWindowMangerProxy;


            // Connection state changes drive the offline status and the refresh after a reconnect;
            // see _xmppServerProxy_ReceiveConnectChanged.
            XMPPServerProxy.Instance.ReceiveConnectChanged += new proxys.XMPPServerProxy.ReceiveConnectChangedHandel(_xmppServerProxy_ReceiveConnectChanged);//已离线、已断线后自动登录成功

            SetGroupItemSource();
            SetProjectItemSource();

            _UI.DiscussControl.DataContext = new WelriLix.ViewModels.MainDiscuss.MainDiscussViewModel();

            facde.RegistMediator(new WelriLix.mvc.mediators.MainScreenShotMedistor(_UI));

            refreshMyInfo(proxys.UserProxy.Instance.CurrentUser);
            facde.SendNotification(NotificationsEnum.loadUserInfo, proxys.UserProxy.Instance.CurrentUserNo);
            XMPPServerProxy.Instance.IsReadMessage = true;

            this._UI.imgHeader.Source = WelriLix.mvc.proxys.UserIconProxy.Instance.GetUserFrame(proxys.UserProxy.Instance.CurrentUser.UserNo, UserState.Online);

            WindowInteropHelper wih = new WindowInteropHelper(this._UI);
            // The handle is kept for window_activated, which brings this window to the foreground
            // each time it is activated.
            _mainHandle = wih.Handle;
            MainWindowMediator.SetForegroundWindow(_mainHandle);
            _UI.Show();
            //启动时置顶
            SetWindowIsTop();

            facde.RegistMediator(new MainHotKeyMediator(_UI));
        }

        //查询群、讨论组
        private void SetGroupItemSource()
        {
            // The prefix is the enum name plus an underscore, e.g. "group_". SetProjectItemSource
            // uses "third_" the same way.
            _UI.listUserGroup.ItemsSource = GroupFactory.GetGroupItems(GroupInfoModelType.group.ToString() + "_");
        }

        private void SetProjectItemSource()
        {
            _UI.listProjectGroup.ItemsSource = GroupFactory.GetGroupItems(GroupInfoModelType.third.ToString() + "_");
        }


        private void SetMeetingGroupItemSource()
        {

        }

        /// <summary>
        /// 设置窗体始终置顶
        /// </summary>
        private void SetWindowIsTop()
        {
            this._UI.Topmost = AppInitProxy.Instance.IsWindowTop;
            this._UI.Activate();
        }

        /// <summary>
        /// 另一地点登录
        /// </summary>
        private void OtherAddressLogin()
        {
            // The flag keeps a single offline notice on screen when several such notifications
            // arrive. It is cleared in winOtherLogin_Closed.
            if (!isShowPopWindow)
            {
                isShowPopWindow = true;
                MessagePopup winOtherLogin = new MessagePopup("您的账号在另一地点登录，您被迫下线。\r\n如果这不是您本人的操作，那么您的密码可能已泄露。", "下线通知", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                winOtherLogin.SetButtonContent("重新登录", "退出程序");
                winOtherLogin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                winOtherLogin.Topmost = true;
                winOtherLogin.ShowInTaskbar = true;
                winOtherLogin.Closed += new EventHandler(winOtherLogin_Closed);
                winOtherLogin.Show();
            }
        }

        private void winOtherLogin_Closed(object sender, EventArgs e)
        {
            MessagePopup winLogin = sender as MessagePopup;
            // The handler is removed first, so it runs once per popup. OK reconnects with the
            // status held before going offline. Cancel logs out and ends the application. Any
            // other result only clears the flag.
            winLogin.Closed -= winOtherLogin_Closed;

            if (winLogin.DialogResult == MessageBoxResult.OK)
            {
                XMPPServerProxy.Instance.StatusChanged(UserStatusProxy.Instance.PreviousStatus);
            }
            else if (winLogin.DialogResult == MessageBoxResult.Cancel)
            {
                XMPPServerProxy.Instance.LoginOut();
                Application.Current.Shutdown();
            }
            this.isShowPopWindow = false;
        }

        /// <summary>
        /// 离线、掉线后自动登录成功
        /// </summary>
        /// <param name="state"></param>
        void _xmppServerProxy_ReceiveConnectChanged(XmppConnectionState state)
        {
            // Disconnected marks the user offline. SessionStarted starts the incremental update of
            // organisation data and offline messages. Every other state is ignored.
            switch (state)
            {
                case XmppConnectionState.Disconnected:
                    UserStatusProxy.Instance.SetCurUserStatus(UserState.Offline);
                    break;
                case XmppConnectionState.SessionStarted:
                    GetIncreaUpdate();
                    break;
            }
        }


        /// <summary>
        /// 增量更新组织，获取离线消息等等
        /// </summary>
        private void GetIncreaUpdate()
        {
            OnLineRefreshDataHelper.StartUpdateData();
        }

        /// <summary>
        /// 提示消息
        /// </summary>
        /// <param name="content"></param>
        private void PromptMsg(string content)
        {
            ShowDialog(content, "提示");
        }

        /// <summary>
        /// All UI handlers are attached first, and OrganOk runs last. The window is therefore only
        /// shown once every click and mouse handler exists.
        /// </summary>
        protected override void RegistSubMediator()
        {
            WelriLix.mediators.main.PersonSignatureLogic.Instance.SetUI(_UI.txtBox_DictumBox, _UI.border_DictumBox);
            _UI.tvOrganList.ItemsSource = WelriLix.proxys.OrganizationDataProxy.Instance.OrganizationTree;

            AppNotifyIconMediator appNotifyIconMediator = new AppNotifyIconMediator(_UI);
            // The tray icon and the message box both route a chosen message to this one handler,
            // which opens the matching window.
            AppNotifyIconMediator.ReadMessage += new AppNotifyIconMediator.ReadMessageHandel(MessagRecivedBoxMediatorOnReadMessageEvent);
            //接收到消息箱选中的项，调取消息箱相应的消息快速回复窗口
            MessagRecivedBoxMediator.ReadMessageEvent += new AppNotifyIconMediator.ReadMessageHandel(MessagRecivedBoxMediatorOnReadMessageEvent);
            _facde.RegistMediator(appNotifyIconMediator);

            facde.RegistMediator(new MainUserStateMediator(_UI));
            MainSearchMediator mainSearchMediator = new MainSearchMediator(_UI);
            _UI.OrgMenuItemClick += new OrgTreeMenuItemClick(orgTreeMenuItem_Click);
            _UI.Activated += new EventHandler(window_activated);
            _UI.spCreateUserGroupMenuItem.Click += new RoutedEventHandler(addUserGroup_Click);
            _UI.spCreateDiscusssionMenuItem.Click += new RoutedEventHandler(addDiscussGroup_Click);
            _UI.xbtUserGroup.Click += xbtUserGroup_Click;
            _UI.xbtProjectGroup.Click += xbtProjectGroup_Clcik;
            _UI.xbtDisscusionGroup.Click += xbtDisscusionGroup_Click;
            _UI.WMbtClose.Click += WMbtClose_Click;
            _UI.WMbtMin.Click += WMbtMin_Click;
            _UI.tvOrganList.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(tvOrganList_PreviewMouseLeftButtonDown);
            _UI.listProjectGroup.PreviewMouseLeftButtonDown += ListProjectGroup_PreviewMouseLeftButtonDown;
            _UI.listUserGroup.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListUserGroupOnPreviewMouseLeftButtonDown);
            _UI.historyList.PreviewMouseLeftButtonDown += HistoryListOnPreviewMouseLeftButtonDown;
            _UI.MouseDown += _UI_MouseDown;
            _UI.tb_Username.MouseLeftButtonDown += tb_Username_MouseLeftButtonDown;
            _UI.miSendNotice.Click += new RoutedEventHandler(btnSendNotice_Click);
            _UI.skinButton.Click += skinButton_Click;

            _UI.miMessageManage.Click += btnMessageManger_Click;
            _UI.miSystemSet.Click += btnSystemSet_Click;
            this._UI.btnMessageBox.Click += btnMessageBox_Click;
            APP_WHITE_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/whiteheader.png";

            MainSystemStateMediator mainSystemStateMediator = new MainSystemStateMediator(_UI);

            facde.RegistMediator(mainSystemStateMediator);

            InitalGroupListXButtonEnable();

            this._UI.btnAppCentor.Click += BtnAppCentorOnClick;
            this._UI.btnSysMenu.Click += BtnSysMenuOnClick;
            this._UI.miAbout.Click += MiAboutOnClick;
            this._UI.miUpdate.Click += MiUpdateOnClick;
            this._UI.miUpdatePassword.Click += MiUpdatePasswordOnClick;
            this._UI.miExit.Click += MiExitOnClick;
            this.OrganOk();
        }

        private void ListProjectGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            DoubleOpenGroupWindow("ProjectGroupTalking", args);
        }

        private void xbtProjectGroup_Clcik(object sender, RoutedEventArgs e)
        {
            // The create button is hidden on the project tab only. It stays visible on the group
            // and discussion tabs.
            this._UI.xbtCreate.Visibility = Visibility.Collapsed;
            _UI.xbtUserGroup.IsDefault = true;
            _UI.xbtDisscusionGroup.IsDefault = true;
            _UI.listUserGroup.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Collapsed;

            _UI.listProjectGroup.Visibility = Visibility.Visible;
            _UI.xbtProjectGroup.IsDefault = false;
        }

        private void MiExitOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = false;
            this.WMbtClose_Click(null, null);
        }

        private void MiUpdatePasswordOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = false;
            // The password page URL is built with the current service token and opened in the
            // default browser.
            Process.Start(GetFileURL.GetUpdatePasswordUrl(CommonDataHelper.ThirdUrl, V8Service.Instance.Token, true));
        }

        private void MiUpdateOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = false;
            this.OnLineUpdate();
        }

        private UpdateDetection.UpdateDetectionHelper helper;

        private void OnLineUpdate()
        {
            if (helper != null)
            {
                helper.ShowUpdateActiveWindow();
                return;
            }
            // Only one update check exists at a time, and a second request shows the running
            // helper's window. The field is cleared in HelperOnUpdateDetectionCompleted, after
            // which a new check can start.
            helper = new UpdateDetectionHelper();
            helper.UpdateDetectionCompleted += new UpdateDetectionCompletedHandel(HelperOnUpdateDetectionCompleted);
            helper.UpdateDetectionHint += new UpdateDetectionHintHandel(HelperOnUpdateDetectionHint);
            helper.GetDependProVersionCode(DataService.Instance.ServerUrl, XMPPServerProxy.Instance.CompanyCodeInfo.CompanyVersion, XMPPServerProxy.Instance.CompanyCodeInfo.CenterAddress, false);
            helper.UploadingFunc = UpdateHelper.Uploading;

            // When CompanyCodeInfo is null, this overload receives null for both the company
            // version and the center address.
            string companyVersion = XMPPServerProxy.Instance.CompanyCodeInfo == null ? null : XMPPServerProxy.Instance.CompanyCodeInfo.CompanyVersion;
            string centerAdress = XMPPServerProxy.Instance.CompanyCodeInfo == null ? null : XMPPServerProxy.Instance.CompanyCodeInfo.CenterAddress;
            helper.GetDependProVersionCode(V8Service.Instance.ThirdUrl, false, companyVersion, centerAdress);
        }

        private void HelperOnUpdateDetectionHint(Type type, string msg)
        {
            LogHelper.WriteLog(type, msg);
        }
        private void HelperOnUpdateDetectionCompleted(object sender, UpdateArgs e)
        {
            // The helper is released before the result is inspected, so even a failed check allows
            // a new one. IsExit ends the process through Environment.Exit(0), not through
            // Application.Shutdown.
            this.helper = null;
            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {
                LogHelper.WriteLog(this.GetType(), "更新中出现的问题：" + e.ErrorMessage);
            }
            if (e.IsExit)
            {
                System.Environment.Exit(0);
            }
        }

        private void MiAboutOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = false;
            var window = new WinAbout();
            var winAboutMediator = new WinAboutMediator(window);
            _facde.RegistMediator(winAboutMediator);
            // The about window is modal and owned by the main window. Its mediator is registered
            // before it is shown.
            window.Owner = this.getUI();
            window.ShowDialog();
        }

        private void BtnSysMenuOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = !_UI.pupSysMenu.IsOpen;
        }

        private void BtnAppCentorOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            var window = _popWindowMangerProxy.GetWindow(POPWindowType.AppCenter.ToString());
            if (window == null)
            {
                // The app center window is created only when an address is configured. An empty
                // lookup shows a hint and creates nothing.
                if (string.IsNullOrEmpty(AppInitProxy.Instance.GetServer(AddressKeyEnum.appCenterAddress, "应用中心")))
                {
                    this.ShowDialog("获取应用中心信息失败。", "提示");
                    return;
                }
                window = _popWindowMangerProxy.CreateInstance(POPWindowType.AppCenter, POPWindowType.AppCenter.ToString());
                AppCenterMediator appCenterMediator = new AppCenterMediator(window as WinAppCenter);
                this._facde.RegistMediator(appCenterMediator);
            }
            else if (window.WindowState == WindowState.Minimized)
            {
                window.WindowState = WindowState.Normal;
            }
            window.Activate();
            window.Show();
        }

        private void tb_Username_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Action 2 is "view details" in orgTreeMenuItem_Click, so clicking one's own name
            // opens one's own user info window.
            int action = 2;
            PropertyNodeItem value = OrganizationDataProxy.GetUserNodeItem(UserProxy.Instance.CurrentUserNo);
            orgTreeMenuItem_Click(action, value);
        }

        void _UI_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // While the signature box has focus, any click in the main window moves keyboard focus
            // to the next element.
            if (this._UI.txtBox_DictumBox.IsFocused == true)
            {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                UIElement elemtent = Keyboard.FocusedElement as UIElement;
                if (elemtent != null)
                {
                    elemtent.MoveFocus(request);
                }
            }
        }

        /// <summary>
        /// 讨论组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void xbtDisscusionGroup_Click(object sender, RoutedEventArgs e)
        {
            this._UI.xbtCreate.Visibility = System.Windows.Visibility.Visible;
            _UI.xbtProjectGroup.IsDefault = true;
            _UI.xbtUserGroup.IsDefault = true;
            _UI.xbtDisscusionGroup.IsDefault = false;
            _UI.listUserGroup.Visibility = System.Windows.Visibility.Collapsed;

            _UI.listProjectGroup.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 群组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void xbtUserGroup_Click(object sender, RoutedEventArgs e)
        {
            this._UI.xbtCreate.Visibility = Visibility.Visible;
            _UI.xbtProjectGroup.IsDefault = true;
            _UI.xbtUserGroup.IsDefault = false;
            _UI.xbtDisscusionGroup.IsDefault = true;
            _UI.listProjectGroup.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Collapsed;

            _UI.listUserGroup.Visibility = System.Windows.Visibility.Visible;
        }

        void tvOrganList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var m = new MouseWheelEventArgs(e.MouseDevice, 1, e.Delta);
            m.RoutedEvent = UIElement.MouseWheelEvent;
            m.Source = sender;
            _UI.tvOrganList.RaiseEvent(m);
        }

        void tvOrganList_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        void scrollView_Organ_MouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        void btnMessageBox_Click(object sender, RoutedEventArgs e)
        {
            PromptMsg("消息盒子功能正在开发中...");
        }

        void btnSystemSet_Click(object sender, RoutedEventArgs e)
        {
            this._UI.pupSysMenu.IsOpen = false;
            OpenSystemSet();
        }

        private bool OpenSystemSet()
        {
            // Both paths return true, so callers cannot tell a new window from a reused one.
            bool result = true;
            Window swin = _popWindowMangerProxy.GetWindow(POPWindowType.WinSystemSettings.ToString());
            if (swin == null)
            {
                swin = _popWindowMangerProxy.CreateInstance(POPWindowType.WinSystemSettings, POPWindowType.WinSystemSettings.ToString());
                var chatMediator = new WinSystemSettingsMediator(swin as WinSystemSettings);
                _facde.RegistMediator(chatMediator);
                swin.Owner = this.getUI();
                result = true;
            }
            else
            {
                if (swin.WindowState == WindowState.Minimized)
                {
                    swin.WindowState = WindowState.Normal;
                }
                result = true;
            }
            swin.Activate();
            swin.Show();
            return result;
        }

        void btnMessageManger_Click(object sender, RoutedEventArgs e)
        {
            OpenMessageManager();
            this._UI.pupSysMenu.IsOpen = false;
        }

        public void OpenMessageManager(ShowMessageRecordArgs args = null)
        {
            Window swin = _popWindowMangerProxy.GetWindow(POPWindowType.MessageManage.ToString());
            if (swin == null)
            {
                swin = _popWindowMangerProxy.CreateInstance(POPWindowType.MessageManage, POPWindowType.MessageManage.ToString());
                MessageManageMediator medMessageManage = new MessageManageMediator(swin as MessageManage);
                _facde.RegistMediator(medMessageManage);
                swin.Owner = this.getUI();
                if (args != null)
                {
                    medMessageManage.ShowMessageRecord(args);
                }
            }
            else
            {
                // For a window that is already open, the mediator is looked up by the type name,
                // so args reach the window already on screen.
                MessageManageMediator med = _facde.GetMediator(POPWindowType.MessageManage.ToString()) as MessageManageMediator;
                if (swin.WindowState == WindowState.Minimized)
                {
                    swin.WindowState = WindowState.Normal;
                }
                if (args != null)
                {
                    med.ShowMessageRecord(args);
                }
            }
            swin.Activate();
            swin.Show();
        }

        /// <summary>
        /// 机构树右键菜单
        /// </summary>
        /// <param name="action"></param>
        /// <param name="param"></param>
        private void orgTreeMenuItem_Click(int action, object param)
        {
            // The action codes are: 1 opens a chat, 2 shows user details, 3 starts a discussion, 4
            // sends a notice. A param that is not a PropertyNodeItem is ignored.
            PropertyNodeItem item = param as PropertyNodeItem;
            if (item == null)
            {
                return;
            }
            string targetUid = item.id;
            var isUser = item.isUserNode;
            if (action == 1)
            {//开始会话
                ChatProcess2.OpenWindow(false, targetUid);

            }
            else if (action == 2)
            {//查看详细
                showUserInfo(targetUid);
            }
            else if (action == 3)
            {
                //开始讨论
                if (!CreateDiscussHelper.CanCreateDiscuss())
                {
                    ShowDialog(CreateDiscussHelper.NotCreateDiscussHint, "提示");
                    return;
                }
                List<string> list = new List<string>();
                List<string> selectedUids = new List<string>();
                string selectedUid = targetUid;
                List<string> selectedProjectGroupIds = new List<string>();
                // A user node is preselected as a member. Any other node is preselected as a
                // project group by its id.
                if (isUser)
                {
                    selectedUids.Add(selectedUid);
                }
                else
                {
                    selectedProjectGroupIds.Add(selectedUid);
                }
                var view = new UserSelectView()
                {
                    DataContext = new UserSelectViewModel(UserSelectType.DiscussCreate, selectedUids, null,
                        selectedProjectGroupIds, null),
                    ShowActivated = true
                };
                view.Show();
            }
            else if (action == 4)
            {
                //发消息
                CreateSendNoticeWindow(new List<string>() { item.id });
            }
        }

        void window_activated(object sender, EventArgs e)
        {
            SetForegroundWindow(_mainHandle);
        }

        void WMbtClose_Click(object sender, EventArgs e)
        {
            CloseMainAction closeAction = AppInitProxy.Instance.CloseMainAction;
            // Default and Prompt both ask the user. The tip window must leave a non-null Tag
            // before ShowDialog returns, since ToString is called on it. Only "Min" and "Close"
            // act; any other value leaves the window as it is.
            switch (closeAction)
            {
                case CloseMainAction.Default:
                case CloseMainAction.Prompt:
                    Window window = _popWindowMangerProxy.CreateInstance(POPWindowType.CloseWindowTip, POPWindowType.CloseWindowTip.ToString());
                    window.Owner = this._UI;
                    _facde.RegistMediator(new CloseWindowTipMediator(window));
                    window.ShowDialog();
                    string resultStr = window.Tag.ToString();
                    switch (resultStr)
                    {
                        case "Min":
                            _UI.Hide();
                            _UI.WindowState = WindowState.Minimized;
                            break;
                        case "Close":
                            new IsUserLogin().UnLogin(App.SystemMutex);
                            _UI.Close();
                            break;
                        case "Cancel":
                            break;
                        default:
                            break;
                    }
                    break;
                case CloseMainAction.Close:
                    // Logs out, removes the tray icon mediator and releases the login mutex before
                    // closing. It then ends the process with the current exit code.
                    XMPPServerProxy.Instance.LoginOut();
                    _facde.RemoveMediator(MediatorNameTypeEnum.AppNotifyIconMediator.ToString());
                    new IsUserLogin().UnLogin(App.SystemMutex);
                    _UI.Close();
                    Environment.Exit(Environment.ExitCode);
                    break;
                case CloseMainAction.Min:
                    _UI.Hide();
                    _UI.WindowState = WindowState.Minimized;
                    break;
                default:
                    break;
            }
        }

        void WMbtMin_Click(object sender, EventArgs e)
        {
            _UI.Hide();
            _UI.WindowState = WindowState.Minimized;
        }

        /// <summary>
        ///初始机构、群、讨论组和历史会话选项卡按钮 
        /// </summary>
        void InitalGroupListXButtonEnable()
        {
            // The group tab starts active. Across the tab handlers, IsDefault false marks the
            // active tab and true the inactive ones, and exactly one of the three lists is
            // visible.
            _UI.xbtUserGroup.IsDefault = false;
            _UI.xbtDisscusionGroup.IsDefault = true;
            _UI.xbtProjectGroup.IsDefault = true;
        }

        private void ListUserGroupOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            DoubleOpenGroupWindow("OpenGroupWindow", args);
        }

        #region 群列表右键菜单

        public void sendmsg_group_menu_Click(object sender, EventArgs e)
        {

            GroupInfoModelBase group = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
            // With no selected group, nothing happens. Otherwise GroupName is the target id for
            // the group window.
            if (group == null)
            {
                return;
            }
            SendNotification(NotificationsEnum.OpenGroupWindow, group.GroupName);
        }

        public void addUserGroup_Click(object sender, EventArgs e)
        {
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能创建群。");
                return;
            }
            List<string> list = AppInitProxy.Instance.RightList;
            // A null or empty right list denies group creation. The right "1" is required.
            if (list == null || list.Count < 1 || !list.Contains("1"))
            {
                PromptMsg("您没有群管理权限，建议与管理员联系。");
                return;
            }
            var view = new UserSelectView()
            {
                DataContext = new UserSelectViewModel(UserSelectType.GroupCreate, null, null, null, null),
                ShowActivated = true
            };
            view.Show();
        }

        /// <summary>
        /// 考虑到不同类型的列表，此处抽象出一个打开各种俱乐部类型的 "俱乐部窗口" 的通用方法。
        /// </summary>
        /// <param name="command"></param>
        /// <param name="args"></param>
        private void DoubleOpenGroupWindow(string command, MouseButtonEventArgs args)
        {

            ListViewItem item = (VisualUpwardSearch<ListViewItem>(args.OriginalSource as DependencyObject) as ListViewItem);
            if (item == null)
            {
                return;
            }
            // Marking the click handled stops the ListView's own mouse handling, so the item is
            // selected here instead. Only a double click sends the command. It carries GroupName
            // as the target id that RefreshUI passes to CreateWindow.
            args.Handled = true;
            item.IsSelected = true;
            if (args.ClickCount == 2)
            {
                GroupInfoModelBase group = item.DataContext as GroupInfoModelBase;
                if (group == null)
                {
                    return;
                }
                SendNotification(command, group.GroupName);

            }
        }

        #endregion

        #region 讨论组

        /// <summary>
        ///新添讨论组 
        /// </summary>
        public void addDiscussGroup_Click(object sender, EventArgs e)
        {
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能创建讨论组。");
                return;
            }

            if (!CreateDiscussHelper.CanCreateDiscuss())
            {
                ShowDialog(CreateDiscussHelper.NotCreateDiscussHint, "提示");
                return;
            }
            var view = new UserSelectView()
            {
                DataContext = new UserSelectViewModel(UserSelectType.DiscussCreate, null, null, null, null),
                ShowActivated = true
            };
            view.Show();
        }

        /// <summary>
        /// 发送项目组消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SendProiectMeg_Click(object sender, EventArgs e)
        {
            GroupInfoModelBase group = _UI.listProjectGroup.SelectedItem as GroupInfoModelBase;
            if (group == null)
            {
                return;
            }
            SendNotification(NotificationsEnum.ProjectGroupTalking, group.GroupName);
        }

        /// <summary>
        /// 修改讨论组主题
        /// </summary>
        /// <param name="groupName">groupname</param>
        public void ModifyDiscussSubject(string groupName)
        {
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能\u200B修改讨论组主题。");
                return;
            }
            if (String.IsNullOrEmpty(groupName))
            {
                return;
            }

            UpdateDiscussGroupSubject win = _popWindowMangerProxy.CreateInstance(POPWindowType.UpdateDiscussGroupSubject, POPWindowType.UpdateDiscussGroupSubject.ToString()) as UpdateDiscussGroupSubject;
            // The last argument is false for a discussion subject. The group rename in
            // modifyGroupDisplayName_menu_Click passes true.
            _facde.RegistMediator(new UpdateDiscussGroupSubjectMediator(win, groupName, false));
            ShowWindow(win);
        }

        /// <summary>
        /// 修改群名称
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void modifyGroupDisplayName_menu_Click(object sender, EventArgs e)
        {
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能\u200B修改群名称。");
                return;
            }
            GroupInfoModelBase group = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
            if (group == null)
            {
                return;
            }
            string groupName = group.GroupName;
            UpdateDiscussGroupSubject win = _popWindowMangerProxy.CreateInstance(POPWindowType.UpdateDiscussGroupSubject, POPWindowType.UpdateDiscussGroupSubject.ToString()) as UpdateDiscussGroupSubject;
            _facde.RegistMediator(new UpdateDiscussGroupSubjectMediator(win, groupName, true));
            ShowWindow(win);
        }

        /// <summary>
        /// 讨论组历史会话记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void showHistoryDiscussGroup_menu_Click(object sender, EventArgs e)
        {
            GroupInfoModelBase group;

            group = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
            ShowMessageRecordArgs args = new ShowMessageRecordArgs();
            args.ChatType = ChatType.GroupTalk;
            args.Target = group;
            // With nothing selected, the message manager opens without a preselected record.
            if (group == null)
            {
                args = null;
            }
            OpenMessageManager(args);

        }

        /// <summary>
        /// 提示退出多人物组
        /// </summary>
        /// <returns></returns>
        public bool ShowExitMutlcDiscussDialog(string text)
        {
            // Only OK counts as confirmation.
            return ShowDialogResult(text, "提示") == MessageBoxResult.OK;
        }

        public void ExitDiscuss(GroupInfoModelBase info)
        {
            string text = string.Empty;
            if (info == null)
            {
                // A null info only shows a hint; nothing is sent to the server.
                text = string.Format("请选择您要退出的讨论组。");
                ShowDialog(text, "提示");
                return;
            }
            text = string.Format("您确定要退出讨论组: {0} 吗？", info.NodeName);
            // The confirmation shows NodeName, while the exit request uses GroupName as the id.
            if (ShowDialogResult(text, "提示") == MessageBoxResult.OK)
            {
                ExitDiscussGroup(info);
            }
        }

        private void ExitDiscussGroup(GroupInfoModelBase info)
        {
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                string text = string.Format("离线状态不能退出讨论组。");
                ShowDialog(text, "提示");
                return;
            }
            // Holds only the name from the most recent request. ExitGroupCallBack reads it to word
            // the failure message.
            exitDiscussName = info.NodeName;
            XMPPServerProxy.Instance.GroupExit(info.GroupName, new Action<agsXMPPNet.EventArg.XmppIqReturnEventArgs>(ExitGroupCallBack));
        }

        public void ExitGroupCallBack(agsXMPPNet.EventArg.XmppIqReturnEventArgs arg)
        {
            // Only a failed exit is reported; a successful one shows nothing here.
            if (arg.Status != IqReceiveStatus.Success)
            {
                string text = string.Format("退出讨论组{0}失败，请重新在试。", exitDiscussName);
                ShowDialog(text, "提示");
            }
        }
        #endregion 讨论组

        /// <summary>
        /// 开始对话
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvOrganList_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = (VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem);
            if (item == null) { return; }
            item.IsSelected = true;
            var senderTreeView = sender as TreeView;
            var node = senderTreeView.SelectedItem as PropertyNodeItem;
            if (node != null)
            {
                if (node.isUserNode)
                {
                    // On a user node only a double click acts. It opens a chat with another user.
                    // For one's own node, only an already open user info window is shown; none is
                    // created. A single click on any other node toggles its expansion.
                    if (e.ClickCount > 1)
                    {
                        e.Handled = true;
                        string currentUserNo = UserProxy.Instance.CurrentUserNo;
                        if (node.id != currentUserNo)
                        {
                            ChatProcess2.OpenWindow(false, node.id);
                        }
                        else
                        {
                            Window swin = _popWindowMangerProxy.GetWindow(POPWindowType.UserInfoForm.ToString());
                            if (swin != null)
                            {
                                swin.Show();
                            }
                        }
                    }
                }
                else
                {
                    item.IsExpanded = !item.IsExpanded;
                }
            }
        }
        /// <summary>
        /// The match is on the exact runtime type, not on subclasses. Returns null when the root is
        /// passed without a match.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);
            return source;
        }

        /// <summary>
        /// 历史会话列表的预览按下左键事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void HistoryListOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            try
            {
                // Any exception from the click is logged and swallowed, so the history list keeps
                // working.
                ListViewItem item = (VisualUpwardSearch<ListViewItem>(args.OriginalSource as DependencyObject)
                    as ListViewItem);
                if (item == null)
                {
                    return;
                }
                args.Handled = true;
                if (args.ClickCount == 2)
                {
                    ChatHistoryListInfo iteminfo = item.DataContext as ChatHistoryListInfo;
                    OpenHistoryPanel(iteminfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(this.GetType(), "【历史会话列表】异常！行1609###，异常信息：" + ex);
            }

        }

        private void OpenHistoryPanel(ChatHistoryListInfo iteminfo)
        {
            if (iteminfo == null)
            {
                return;
            }
            try
            {
                string targetId = iteminfo.targetId;
                // A groupchat entry reopens a group window, and every other type opens a
                // one-to-one chat. A failure is logged rather than thrown to the click handler.
                ChatProcess2.OpenWindow(iteminfo.Type == MessageType.groupchat, targetId);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(this.GetType(), string.Format("通过历史会话打开窗口失败：targetId:{0} ex:{1}", iteminfo.targetId, ex));
            }
        }



        #region 切换皮肤

        void skinButton_Click(object sender, EventArgs e)
        {

            Window win = _popWindowMangerProxy.CreateInstance(POPWindowType.WinChangeSkin, POPWindowType.WinChangeSkin.ToString());
            var chatMediator = new ChangeSkinMediator(POPWindowType.WinChangeSkin.ToString(), win);
            _facde.RegistMediator(chatMediator);
            win.Show();
        }

        #endregion

        #region “撤销”、“发广播”

        /// <summary>
        /// 发广播。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnSendNotice_Click(object sender, EventArgs e)
        {
            // A menu click passes non-null args and opens a notice window with no preset members.
            // Calls from code pass null args and take members from the selected group. When the
            // group list is hidden, the project list is used, also while the discussion tab is
            // shown.
            if (e != null)
            {//没有事件的时候广播人传null
                CreateSendNoticeWindow(null);
            }
            else
            {
                //这个人可能在任意分组中右键"广播"
                GroupInfoModelBase group;
                if (this._UI.listUserGroup.Visibility == Visibility.Visible)
                {
                    group = this._UI.listUserGroup.SelectedItem as GroupInfoModelBase;
                }
                else
                {
                    group = this._UI.listProjectGroup.SelectedItem as GroupInfoModelBase;
                }
                // The group's member ids become the preset recipients of the notice.
                CreateSendNoticeWindow(group.GetUserIds().ToList());
            }

            _UI.pupSysMenu.IsOpen = false;
        }

        private NoticeSendView winSendNotice;
        public void CreateSendNoticeWindow(List<string> members)
        {
            // Only one send-notice window exists. While it is open, later calls only activate it,
            // and their members are not applied.
            if (winSendNotice == null)
            {
                winSendNotice = new NoticeSendView(members);
                winSendNotice.Closed += (sender, args) => winSendNotice = null;
                winSendNotice.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                winSendNotice.Show();
            }
            else
            {
                winSendNotice.Activate();
            }
        }

        #endregion
        protected void refreshMyInfo(Object info)
        {
            WelriLix.Common.Receive.User userInfo = info as WelriLix.Common.Receive.User;
            if (userInfo == null)
            {
                return;
            }
            // Only the signed-in user's own info updates the name and the signature.
            if ((userInfo == null) || (userInfo.UserNo != WelriLix.proxys.UserProxy.Instance.CurrentUserNo))
            {
                return;
            }
            _UI.tb_Username.Text = userInfo.UserName;
            
            WelriLix.mediators.main.PersonSignatureLogic.Instance.SetSignature(userInfo.Sigature);
        }

        private void showUserInfo(String uid)
        {
            // The key includes the uid, so each user gets a separate info window.
            String key = POPWindowType.UserInfoForm.ToString() + uid;
            UserInfoForm winUserInfo = _popWindowMangerProxy.CreateInstance(POPWindowType.UserInfoForm, key) as UserInfoForm;
            UserInfoMediator med = new UserInfoMediator(key, winUserInfo, uid, proxys.UserProxy.Instance.CurrentUserNo);
            _facde.RegistMediator(med);
            winUserInfo.Show();
        }

        private void CreateRecevieNoticeWindow(object obj)
        {
            IChatMessageModel model = null;
            // The body is either a notice model or a message guid. For a guid, the first cached
            // message is shown, and a receipt is sent only when the cache returns one. Otherwise
            // nothing opens.
            if (obj is WelriLix.PlainObject.Sqlite.noticeMessageModel)
            {
                model = obj as WelriLix.PlainObject.Sqlite.noticeMessageModel;
            }
            else
            {
                string messageGuid = obj.ToString();
                var messageList = WelriLix.proxys.MessageCatcheProxy.Instance.ReadMessage(messageGuid);
                if (messageList != null && messageList.Count > 0)
                {
                    model = messageList[0];
                    XMPPServerProxy.Instance.SendReceiptMessage(messageGuid, MessageType.notice);
                }
            }
            if (model == null)
            {
                return;
            }
            NoticeReceiveView view = new NoticeReceiveView();

            var viewModel = new NoticeReceiveViewModel();
            viewModel.LoadNoticeMessage(model);
            view.DataContext = viewModel;
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            view.Show();
        }
        private void CreateWindow(string targetId, POPWindowType type)
        {

            // A chat needs a known user, and a group or discussion window needs an existing group
            // model. A missing target returns without a window. Project group windows are opened
            // without such a check.
            switch (type)
            {
                case POPWindowType.ChatTalk:
                    if (proxys.UserProxy.Instance.GetUserBy(targetId) == null)
                    {
                        return;
                    }
                    break;
                case POPWindowType.DiscussionGroupTalk:
                case POPWindowType.GroupTalk:
                    if (GroupFactory.GetGroupModel(targetId) == null)
                    {
                        return;
                    }
                    break;
                default:
                    break;
            }

            IMediator med = null;
            // Windows are keyed by target id in the pop-window proxy.
            Window subwin = _popWindowMangerProxy.GetWindow(targetId);
            if (subwin != null)
            {
                // The proxy can still hold a window that has already closed and left
                // Application.Current.Windows. That entry is disposed, and a fresh window with a
                // new mediator is built instead of activating a dead one.
                if (!(Application.Current.Windows.Cast<object>().Any(window => subwin == window)))
                {
                    _popWindowMangerProxy.Dispose(targetId);
                    subwin = null;
                }
            }
            if (subwin == null)
            {
                switch (type)
                {
                    case POPWindowType.ChatTalk:
                        subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.ChatTalk, targetId);
                        med = new WinTalkingMediator(subwin as Win_Talking, targetId, targetId);
                        break;
                    case POPWindowType.ProJectGroupTalk:
                        subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.ProJectGroupTalk, targetId);
                        med = new UserGroupTalkingMediator(subwin as ProjectGroupTalking, targetId, targetId);
                        break;
                    case POPWindowType.GroupTalk:
                        subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.GroupTalk, targetId);
                        med = new UserGroupTalkingMediator(subwin as UserGroupTalking, targetId, targetId);
                        break;
                    case POPWindowType.DiscussionGroupTalk:
                        subwin = _popWindowMangerProxy.CreateInstance(POPWindowType.DiscussionGroupTalk, targetId);
                        med = new DicussGroupTalkMediator(subwin as DiscussionGroupTalking, targetId, targetId);
                        break;
                    default:
                        return;
                }
                // The mediator is registered before the window is shown, so it is in place when
                // the window first appears.
                _facde.RegistMediator(med);
                subwin.ShowActivated = true;
                subwin.Activate();
                subwin.Show();
                // The handle exists once Show has run. SetActiveWindow and SetForegroundWindow
                // bring the chat window in front of other applications' windows.
                WindowInteropHelper wih = new WindowInteropHelper(subwin);
                IntPtr handle = wih.Handle;
                // These calls run on both paths, so a reused window is brought forward the same
                // way as a new one.
                SetActiveWindow(handle);
                SetForegroundWindow(handle);
            }
            else
            {
                if (subwin.WindowState == WindowState.Minimized)
                {
                    subwin.WindowState = WindowState.Normal;
                }
                subwin.Activate();
                WindowInteropHelper wih = new WindowInteropHelper(subwin);
                IntPtr handle = wih.Handle;
                SetActiveWindow(handle);
                SetForegroundWindow(handle);
                med = _facde.GetMediator(targetId);
            }
        }

        #region “消息箱读取消息”

        void MessagRecivedBoxMediatorOnReadMessageEvent(IChatMessageModel model)
        {
            if (model == null)
            {
                return;
            }
            // Chat models open a one-to-one chat, and notice models open the notice window. Every
            // other model type opens a group chat by its target id.
            if (model is chatMessageModel)
            {
                ChatProcess2.OpenWindow(false, model.TargetId);
            }
            else if (model is noticeMessageModel)
            {
                //初始化“通知/公告”窗口。
                SendNotification(NotificationsEnum.OpenReceiveNoticeWindow, model.TargetId);
            }
            else
            {
                string targetId = model.TargetId;
                ChatProcess2.OpenWindow(true, targetId);
            }
        }

        #endregion

        private void ShowMessage(string text)
        {
            ShowMessage(new ShowMessageResultParam() { Text = text });
        }
        private void ShowMessage(ShowMessageResultParam param)
        {
            Window win = null;
            // The first active window becomes the dialog owner. When no window is active, the
            // owner is null.
            foreach (Window item in Application.Current.Windows)
            {
                if (item.IsActive)
                {
                    win = item;
                    break;
                }
            }
            param.Result = DialogHelper.ShowDialog(win, param.Text, param.Caption , param.OkButtonStr);
        }
        private void ShowMessageResult(ShowMessageResultParam param)
        {

            Window win = null;
            foreach (Window item in Application.Current.Windows)
            {
                if (item.IsActive)
                {
                    win = item;
                    break;
                }
            }
            param.Result = DialogHelper.ShowDialogResult(win, param.Text, param.Caption, param.OkButtonStr, param.CancelButtonStr);
        }


        private ExitDiscussHintView exitDiscussView;
        private void ExitDiscussHint(ExitDiscussHintParam param)
        {
            // The progress view is created on demand, even when the first message is a close
            // request. Closing drops the reference, so the next progress update opens a new view.
            ExitDiscussHintViewModel exitDiscussModel = CreateExitDiscussView();
            if (param.IsClose)
            {
                exitDiscussModel.Close();
                exitDiscussView = null;
            }
            else
            {
                exitDiscussModel.TotalCount = param.Count;
                exitDiscussModel.CurrentCount = param.CurrentCount;
            }
        }

        private ExitDiscussHintViewModel CreateExitDiscussView()
        {
            if (exitDiscussView == null)
            {
                exitDiscussView = new ExitDiscussHintView();

                exitDiscussView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                exitDiscussView.Owner = this.getUI();
                exitDiscussView.DataContext = new ExitDiscussHintViewModel();
                ShowWindow(exitDiscussView);
            }
            return exitDiscussView.DataContext as ExitDiscussHintViewModel;
        }



        private void SetPiwiker()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    string hint = PiwikHelper.Load(V8Service.Instance.ThirdUrl, XMPPServerProxy.Instance.CompanyCodeInfo.Code, UserProxy.Instance.CurrentUser.UserName, UpdateHelper.ProductCode);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("设置统计出错", ex);
                }
            });
        }

        private WorkAssistView _workAssistView;
        private void OpenWorkAssistView(string obj)
        {
            if (_workAssistView == null)
            {
                _workAssistView = new WorkAssistView();
                _workAssistView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _workAssistView.Closed += (sender, args) => _workAssistView = null;
                _workAssistView.DataContext = new WorkAssistViewModel();
            }
            _workAssistView.Activate();
            _workAssistView.Show();
        }

        private Window _createLiveWindow;
        private void OpenCreateLiveView(string groupId)
        {
            // The right is queried from the service, and cached in AppInitProxy, on every call.
            // This happens even when an existing create window is only activated.
            bool result = GetHasCreateRight();

            if (_createLiveWindow != null)
            {
                _createLiveWindow.Activate();
                return;
            }
            if (!result)
            {
                ShowMessage("您没有创建直播会议的权限，请联系管理员。");
                return;
            }

            CreateLiveViewModel model = new CreateLiveViewModel(groupId);
            _createLiveWindow = OpenLiveView(model);
            // The field is cleared on Closed so the next request builds a new window. Edit windows
            // opened by OpenEditLiveView are not kept, so each edit request opens another window.
            _createLiveWindow.Closed += (sender, args) => _createLiveWindow = null;
        }

        private bool GetHasCreateRight()
        {
            Json_ResposeResultDefault result = new LiveMettingService().GetMettingRight();
            if (result.Result != null)
            {
                // Only the string "1" grants the right. A null Result returns false and leaves
                // HasCreateMettingRight unchanged.
                bool resu = result.Result.ToString() == "1";
                AppInitProxy.Instance.HasCreateMettingRight = resu;
                return resu;
            }
            return false;
        }

        private void OpenEditLiveView(Json_OneMettingInfo mettingInfo)
        {
            var model = new CreateLiveViewModel(mettingInfo);
            OpenLiveView(model);
        }
        private Window OpenLiveView(CreateLiveViewModel model)
        {
            CreateLiveView view = new CreateLiveView();
            view.DataContext = model;
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            view.Show();
            return view;
        }

        private void OpenLiveMainView(LiveMessageParam param)
        {
            // This is assigned before every check below, so it holds the latest request even when
            // the method returns early.
            Common.Common.LiveCommonHelper.CameraHelper.LiveVModel = param;
            string mettingId = param.MettingId;
            // There is at most one live window per meeting id. The entry is added before Show and
            // removed in Closed, so a second request for the same meeting only activates the open
            // window.
            if (_openLiveWindows.ContainsKey(mettingId))
            {
                _openLiveWindows[mettingId].Activate();
                return;
            }
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                ShowMessage("您当前为离线状态无法进入直播会议室");
                return;
            }
            if (GroupFactory.GetGroupModel(param.GroupId) == null)
            {
                ShowMessage(ChatProcess2.GetErrorOpenLiveWindowStr(MeetingStatus.Deleted));
                return;
            }
            Json_PersionInOrOutMetting result = new LiveMettingService().PersonInOrOutMetting(param.MettingId, param.GroupId, proxys.UserProxy.Instance.ThirdUserNo, true);
            if (result.Result != null)
            {
                // Entry is refused only when both conditions hold. A reply with IsAllowEnter false
                // but Client equal to LiveClientType.Windows still opens the window. Any other
                // client with IsAllowEnter false shows result.Message and stops.
                if (!result.Result.IsAllowEnter && result.Result.Client != LiveClientType.Windows)
                {
                    ShowMessage(result.Message);
                    return;
                }
                LiveMainWindow liveMain = new LiveMainWindow();

                // A window that failed to initialise is dropped before it is added to
                // _openLiveWindows, so a later request for the same meeting tries again.
                if (liveMain.IsInitError)
                {
                    return;
                }

                liveMain.Closed += (sender, args) => _openLiveWindows.Remove(mettingId);
                _openLiveWindows[mettingId] = liveMain;
                LiveMainWindowViewModel model = new LiveMainWindowViewModel(mettingId);
                liveMain.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                liveMain.DataContext = model;
                liveMain.ShowActivated = true;
                liveMain.Show();
            }
            else
            {
                ShowMessage(result.Message);
            }
        }

        public void Dispose()
        {
            // Removes every Messenger registration made for this instance, including the seven
            // from the constructor.
            Messenger.Default.Unregister(this);
        }


    }
}
