/*
 * Runs the main window: it builds the group, project, discussion and meeting tabs, turns named
 * notifications into dialogs or new chat, group and notice windows, and reacts to connection,
 * login and update events. The constructor registers Messenger handlers that show dialogs and
 * calls the partial Regist hooks. RegistSubMediator then wires UI events and sub-mediators, and
 * ends with OrganOk, which binds the lists, subscribes to connection changes, captures the window
 * handle and shows the window. RefreshUI is the single switch on notification names, matching the
 * strings added in LstNotification. Handlers share the window handle, the close-window proxy, the
 * update helper, the pop-up guard flag and the name of the discussion group being left.
 */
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
using WelriLix.mvc;
using WelriLix.mvc.Common;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.Dialog;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Service;
using WelriLix.ViewModels;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.Views.MainDiscuss;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Meeting;
using agsXMPP.protocol.client;
using UpdateDetection.Model;
using UpdateDetection;
using WelriLix.mvc.Common.Update;
using agsXMPP;
using WelriLix.Services;
using DataService = WelriLix.Service.DataService;

using WelriLix.PlainObject.Live;

namespace WelriLix.mediators
{
    /// <summary>
    /// MainWindow mediator
    /// </summary>
    public partial class MainWindowMediator : MediatorBase, IDisposable
    {
        /// <summary>
        /// Matches the signature of orgTreeMenuItem_Click. tb_Username_MouseLeftButtonDown calls
        /// that handler with action 2 and the current user's tree node.
        /// </summary>
        public delegate void OrgTreeMenuItemClick(int action, object param);
        public delegate void ReadMessageAndShow(Message msg, string target);

        /// <summary>
        /// Main Widnow
        /// </summary>
        private MainWindow1 _UI;
        /// <summary>
        /// Fetched from the facade in OrganOk. WMbtClose_Click creates the close-prompt window
        /// through it, so it is null until OrganOk has run.
        /// </summary>
        private PopWindowMangerProxy _popWindowMangerProxy;
        /// <summary>
        /// Captured in OrganOk from WindowInteropHelper. window_activated passes it to
        /// SetForegroundWindow on every activation.
        /// </summary>
        private IntPtr _mainHandle;
        private bool _tag;
        private List<IHasMessage> _listMessageInCatche = new List<IHasMessage>();


        #region FlashWindow

        /// <summary>
        /// Win32 call that flashes the window's caption and taskbar button once. When the second
        /// argument is true, the flash state toggles.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool FlashWindow(IntPtr hWnd, bool WinkIf);


        /// <summary>
        /// Used in OrganOk and in window_activated, with the handle stored in _mainHandle.
        /// </summary>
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

        /// <summary>
        /// A pack URI into the theme assembly, so the image resolves only while that assembly is
        /// loaded.
        /// </summary>
        public String succssImagePath = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/Right.png";
        /// <summary>
        /// Starts as an .ico path. RegistSubMediator overwrites it with a .png path, so the .ico
        /// value holds only before sub-mediators are registered.
        /// </summary>
        private string APP_WHITE_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Ico/shadeImg.ico";
        #endregion private variable

        private bool isDisconnect = true;
        /// <summary>
        /// Guards OtherAddressLogin so only one forced-offline popup is open at a time.
        /// winOtherLogin_Closed resets it when that popup closes.
        /// </summary>
        private bool isShowPopWindow = false;

        private Dictionary<string, Window> _openLiveWindows = new Dictionary<string, Window>();
        /// <summary>
        /// Filled on the first LstNotification call and returned unchanged afterwards.
        /// </summary>
        private List<string> _listNotification;
        /// <summary>
        /// Set by ExitDiscussGroup before the asynchronous exit request, so ExitGroupCallBack can
        /// name the group in its failure message. A second exit started before the first callback
        /// overwrites it.
        /// </summary>
        private string exitDiscussName = string.Empty;
        /// <summary>
        /// The base class registers the mediator under the MainWindow enum name and keeps the view.
        /// The Messenger registrations below stay active until Dispose unregisters this instance.
        /// </summary>
        public MainWindowMediator(MainWindow1 ui)
            : base(MediatorNameTypeEnum.MainWindow.ToString(), ui)
        {
            // Reads the view back from the base field; the cast yields null if the stored view is
            // not a MainWindow1.
            _UI = _viewUI as MainWindow1;
            // Both handlers write the dialog outcome into param.Result. A sender that keeps the
            // ShowMessageResultParam can read the answer after Send returns.
            Messenger.Default.Register<ShowMessageResultParam>(this, MessengerTokenEnum.ShowMessage, ShowMessage);
            Messenger.Default.Register<ShowMessageResultParam>(this, MessengerTokenEnum.ShowMessageResult, ShowMessageResult);
            // Partial hooks. Any without an implementing declaration are dropped along with these
            // calls.
            RegistGroupMessengers();
            RegistAppMessengers();
            RegistLiveMessengers();
        }

        /// <summary>
        /// getui
        /// </summary>
        /// <returns></returns>
        public MainWindow1 getUI()
        {
            return _UI;
        }

        public override List<string> LstNotification()
        {
            // Builds the list only once, so the base names and the additions are not appended
            // again on later calls.
            if (_listNotification == null)
            {
                // Starts from the base class's names and adds this mediator's own notification
                // names to them.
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

        public override void RefreshUI(INotification action)
        {
            // The base handling runs first for every notification; the switch below handles only
            // this mediator's names.
            base.RefreshUI(action);
            // Matches on the type's string form. A name with no case falls to default and is
            // ignored.
            switch (action.GetNotificationType().ToString())
            {
                case "_promptMsgByUI":
                    PromptMsg(action.GetBody().ToString());
                    break;
                case "_refreshUserInfo":
                    refreshMyInfo(action.GetBody());
                    break;
                case "_orgDataUpdateOk":
                    // Organization data is ready. Message reading is switched on before user info
                    // is loaded and the offline-message read is requested.
                    XMPPServerProxy.Instance.IsReadMessage = true;
                    SendNotification(NotificationsEnum.loadUserInfo, proxys.UserProxy.Instance.CurrentUserNo);
                    SendNotification(LocalCmdType.READOFFLINEMESSAGE);
                    break;
                case "_showUserInfo":
                    showUserInfo(action.GetBody().ToString());
                    break;
                case "_writeHistory":
                    break;
                case "_openDiscussWindow":
                    // Each window-opening case passes the body's string form as the target id and
                    // picks the window kind. For example, "OpenChatWindow" with body "u01" calls
                    // CreateWindow("u01", ChatTalk).
                    CreateWindow(action.GetBody().ToString(), POPWindowType.DiscussionGroupTalking);
                    break;
                case "ProjectGroupTalking":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.ProjectGroupTalking);
                    break;
                case "OpenChatWindow":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.ChatTalk);
                    break;
                case "OpenGroupWindow":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.UserGroupTalking);
                    break;
                case "OpenReceiveNoticeWindow":
                    CreateRecevieNoticeWindow(action.GetBody());
                    break;
                case "_openMessageManager":
                    OpenMessageManager(action.GetBody());
                    break;
                case "QuickReplyMainNavigation":
                    OpenQuickReplySet();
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
                    // Logs the connection flag and login user name, then logs out. The prompt is
                    // shown only when automatic reconnection is off, so an auto-reconnect attempt
                    // goes on without a dialog.
                    WelriLix.Common.LogHelper.SaveLogInfo(GetType(), "#310#某些重要数据获取超时或失败# connected?" + XMPPServerProxy.Instance.IsConnected() + ",name=" + XMPPServerProxy.Instance.GetLoginUser().UserName, LogHelper.LogLevel.Error);
                    XMPPServerProxy.Instance.LoginOut();
                    if (XMPPServerProxy.Instance.IsAutoConnect == false)
                    {
                        PromptMsg("连接服务器失败或超时，请稍后登录。");
                    }
                    break;
                case "_authError"://登录失败，您的密码可能已经被修改，请重新登录。
                    // Default text, replaced by the error message carried in the body when that
                    // body is a LoginAuthErrorInfo with non-empty text.
                    string errorMessage = "登录失败，您的密码可能已经被修改，请重新登录。";
                    LoginAuthErrorInfo loginAuthErrorInfo = action.GetBody() as LoginAuthErrorInfo;
                    if (loginAuthErrorInfo != null && !string.IsNullOrEmpty(loginAuthErrorInfo.ErrorMessage))
                    {
                        errorMessage = loginAuthErrorInfo.ErrorMessage;
                    }
                    PromptMsg(errorMessage);
                    // Shuts the application down with exit code -1 once PromptMsg returns.
                    Application.Current.Shutdown(-1);
                    break;
                case "OnLineUpdate":
                    OnLineUpdate();
                    break;
                case "UserHeaderChanged":
                    // Header changes for other users return early, so only the signed-in user's
                    // picture is refreshed here.
                    if (action.GetBody().ToString() != proxys.UserProxy.Instance.CurrentUser.UserNo)
                    {
                        return;
                    }
                    // Always draws the frame for the Online state, whatever the user's current
                    // status.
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
            // Runs once at the end of RegistSubMediator. Chat directories are set up first, then
            // the proxies, list sources and discussion control; the window is shown last.
            InitChatDirectories();

            _popWindowMangerProxy = _facde.GetProxy(ProxyName.PopWindowMangerProxy) as PopWindowMangerProxy;


            // Reacts to later connection changes: Disconnected marks the user offline, and
            // SessionStarted starts the incremental data refresh.
            XMPPServerProxy.Instance.ReceiveConnectChanged += new proxys.XMPPServerProxy.ReceiveConnectChangedHandel(_xmppServerProxy_ReceiveConnectChanged);//已离线、已断线后自动登录成功

            SetGroupItemSource();
            SetProjectItemSource();

            InitDiscussControl();



            RegistAppMediators();

            refreshMyInfo(proxys.UserProxy.Instance.CurrentUser);
            // refreshMyInfo fills the name and signature from the cached user at once. The
            // notification then asks for that user's info to be loaded.
            facde.SendNotification(NotificationsEnum.loadUserInfo, proxys.UserProxy.Instance.CurrentUserNo);
            XMPPServerProxy.Instance.IsReadMessage = true;

            this._UI.imgHeader.Source = WelriLix.mvc.proxys.UserIconProxy.Instance.GetUserFrame(proxys.UserProxy.Instance.CurrentUser.UserNo, UserState.Online);

            // The handle is kept for the activation handler and used right away to bring the
            // window forward.
            WindowInteropHelper wih = new WindowInteropHelper(this._UI);
            _mainHandle = wih.Handle;
            MainWindowMediator.SetForegroundWindow(_mainHandle);
            _UI.Show();
            //启动时置顶
            SetWindowIsTop();

        }

        //查询群、讨论组
        private void SetGroupItemSource()
        {
            // The key is the enum name plus an underscore; for the group member it becomes
            // "group_".
            _UI.listUserGroup.ItemsSource = GroupFactory.GetGroupItems(GroupInfoModelType.group.ToString() + "_");
        }

        private void SetProjectItemSource()
        {
            // Same lookup as SetGroupItemSource, with the key built from the third member, e.g.
            // "third_".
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
            // Topmost follows the saved setting, so turning the option off also clears it here.
            this._UI.Topmost = AppInitProxy.Instance.IsWindowTop;
            this._UI.Activate();
        }

        /// <summary>
        /// 另一地点登录
        /// </summary>
        private void OtherAddressLogin()
        {
            // Repeated forced-offline notifications while the popup is open are ignored.
            if (!isShowPopWindow)
            {
                isShowPopWindow = true;
                MessagePopup winOtherLogin = new MessagePopup("您的账号在另一地点登录，您被迫下线。\r\n如果这不是您本人的操作，那么您的密码可能已泄露。", "下线通知", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                // Relabels OK and Cancel as relogin and exit; winOtherLogin_Closed reads which one
                // was chosen from DialogResult.
                winOtherLogin.SetButtonContent("重新登录", "退出程序");
                winOtherLogin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                winOtherLogin.Topmost = true;
                winOtherLogin.ShowInTaskbar = true;
                winOtherLogin.Closed += new EventHandler(winOtherLogin_Closed);
                // Non-modal. The choice is handled in the Closed handler rather than after this
                // call.
                winOtherLogin.Show();
            }
        }

        private void winOtherLogin_Closed(object sender, EventArgs e)
        {
            MessagePopup winLogin = sender as MessagePopup;
            // Unhooks itself so the popup instance is not kept alive by this mediator.
            winLogin.Closed -= winOtherLogin_Closed;

            if (winLogin.DialogResult == MessageBoxResult.OK)
            {
                // OK re-applies the status saved before the forced logout, which asks the proxy to
                // go back to that status.
                XMPPServerProxy.Instance.StatusChanged(UserStatusProxy.Instance.PreviousStatus);
            }
            else if (winLogin.DialogResult == MessageBoxResult.Cancel)
            {
                // Cancel logs out and ends the application. Any other result leaves the user
                // offline with the app running.
                XMPPServerProxy.Instance.LoginOut();
                Application.Current.Shutdown();
            }
            // Cleared for every outcome, so a later forced-offline event can show the popup again.
            this.isShowPopWindow = false;
        }

        /// <summary>
        /// 离线、掉线后自动登录成功
        /// </summary>
        /// <param name="state"></param>
        void _xmppServerProxy_ReceiveConnectChanged(XmppConnectionState state)
        {
            // Only Disconnected and SessionStarted are handled; other states are ignored.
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
            // Every prompt from this mediator uses the same fixed caption.
            ShowDialog(content, "提示");
        }

        protected override void RegistSubMediator()
        {
            // The signature logic gets the text box and its border before any user info is written
            // to it.
            WelriLix.mediators.main.PersonSignatureLogic.Instance.SetUI(_UI.txtBox_DictumBox, _UI.border_DictumBox);
            _UI.tvOrganList.ItemsSource = WelriLix.proxys.OrganizationDataProxy.Instance.OrganizationTree;

            // The tray icon mediator is built on the main window and registered with the facade.
            AppNotifyIconMediator appNotifyIconMediator = new AppNotifyIconMediator(_UI);
            // The tray icon and the message box both route a chosen message to this one handler,
            // which opens the matching window.
            //接收到消息箱选中的项，调取消息箱相应的消息快速回复窗口
            _facde.RegistMediator(appNotifyIconMediator);

            facde.RegistMediator(new MainUserStateMediator(_UI));
            // Constructed with the main window; the instance is not kept in a field.
            MainSearchMediator mainSearchMediator = new MainSearchMediator(_UI);
            _UI.Activated += new EventHandler(window_activated);
            _UI.xbtUserGroup.Click += xbtUserGroup_Click;
            _UI.xbtProjectGroup.Click += xbtProjectGroup_Clcik;
            _UI.xbtDisscusionGroup.Click += xbtDisscusionGroup_Click;
            _UI.xbtMeetingGroup.Click += xbtMeetingGroup_Click;
            _UI.WMbtClose.Click += WMbtClose_Click;
            _UI.WMbtMin.Click += WMbtMin_Click;
            // Project and group lists share DoubleOpenGroupWindow, differing only in the
            // notification name they send on a double click.
            _UI.listProjectGroup.PreviewMouseLeftButtonDown += ListProjectGroup_PreviewMouseLeftButtonDown;
            _UI.listUserGroup.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ListUserGroupOnPreviewMouseLeftButtonDown);
            _UI.MouseDown += _UI_MouseDown;
            _UI.tb_Username.MouseLeftButtonDown += tb_Username_MouseLeftButtonDown;
            _UI.miSendNotice.Click += new RoutedEventHandler(btnSendNotice_Click);

            this._UI.btnMessageBox.Click += btnMessageBox_Click;
            // Overwrites the field's initial .ico path with a .png one.
            APP_WHITE_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/whiteheader.png";

            MainSystemStateMediator mainSystemStateMediator = new MainSystemStateMediator(_UI);

            facde.RegistMediator(mainSystemStateMediator);

            // Sets the group tab as the starting active tab before any tab click.
            InitalGroupListXButtonEnable();

            this._UI.btnSysMenu.Click += BtnSysMenuOnClick;
            this._UI.miUpdate.Click += MiUpdateOnClick;
            this._UI.miUpdatePassword.Click += MiUpdatePasswordOnClick;
            this._UI.miExit.Click += MiExitOnClick;
            // The partial hook methods wire the remaining handlers before OrganOk shows the
            // window.
            HookChatHandlers();
            HookGroupHandlers();
            HookAppHandlers();
            // Called last, so every event above is hooked before the window appears.
            this.OrganOk();
        }

        private void ListProjectGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            // Double-clicking a project row sends ProjectGroupTalking with the group's name.
            DoubleOpenGroupWindow("ProjectGroupTalking", args);
        }

        private void xbtProjectGroup_Clcik(object sender, RoutedEventArgs e)
        {
            // The create button is hidden on the project and meeting tabs. It stays visible on the group
            // and discussion tabs.
            this._UI.xbtCreate.Visibility = Visibility.Collapsed;
            // IsDefault true marks the inactive tabs; only the project button gets false below.
            _UI.xbtUserGroup.IsDefault = true;
            _UI.xbtDisscusionGroup.IsDefault = true;
            _UI.xbtMeetingGroup.IsDefault = true;
            _UI.listUserGroup.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Collapsed;
            _UI.MeetingControl.Visibility = Visibility.Collapsed;

            _UI.listProjectGroup.Visibility = Visibility.Visible;
            _UI.xbtProjectGroup.IsDefault = false;
        }

        private void MiExitOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Closes the system menu first, then takes the same path as the title-bar close
            // button.
            _UI.pupSysMenu.IsOpen = false;
            this.WMbtClose_Click(null, null);
        }

        private void MiUpdatePasswordOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = false;
            // Opens the password page in the default handler for the URL. The URL is built from
            // the third-party address and the current token.
            Process.Start(GetFileURL.GetUpdatePasswordUrl(CommonDataHelper.ThirdUrl, V8Service.Instance.Token, true));
        }

        private void MiUpdateOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = false;
            this.OnLineUpdate();
        }

        private UpdateDetection.UpdateDetectionHelper helper;

        /// <summary>
        /// Only one update check runs at a time. While helper is set, another request just brings
        /// its window forward.
        /// </summary>
        private void OnLineUpdate()
        {
            if (helper != null)
            {
                helper.ShowUpdateActiveWindow();
                return;
            }
            helper = new UpdateDetectionHelper();
            // Handlers are attached before GetDependProVersionCode starts the check, so completion
            // and hint events are not missed.
            helper.IsFromCenterUpdate = true;
            helper.UpdateDetectionCompleted += new UpdateDetectionCompletedHandel(HelperOnUpdateDetectionCompleted);
            helper.UpdateDetectionHint += new UpdateDetectionHintHandel(HelperOnUpdateDetectionHint);
            helper.UploadingFunc = UpdateHelper.Uploading;

            // Without company info, null version and center address are passed to the helper.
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
            // Clearing the helper lets the next update request start a fresh check.
            this.helper = null;
            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {
                LogHelper.WriteLog(this.GetType(), "更新中出现的问题：" + e.ErrorMessage);
            }
            if (e.IsExit)
            {
                // When the update asks to exit, the process ends at once with code 0, without
                // running the close-window logic.
                System.Environment.Exit(0);
            }
        }


        private void BtnSysMenuOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Toggles the popup, so a second click on the button closes it.
            _UI.pupSysMenu.IsOpen = !_UI.pupSysMenu.IsOpen;
        }


        private void tb_Username_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The action code and the user's own tree node are passed as if chosen from the
            // organization tree menu.
            int action = 2;
            PropertyNodeItem value = OrganizationDataProxy.GetUserNodeItem(UserProxy.Instance.CurrentUserNo);
            orgTreeMenuItem_Click(action, value);
        }

        void _UI_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click elsewhere on the window moves keyboard focus out of the signature box to the
            // next element.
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
            // Discussion tab shows the create button, like the group tab.
            this._UI.xbtCreate.Visibility = System.Windows.Visibility.Visible;
            _UI.xbtProjectGroup.IsDefault = true;
            _UI.xbtUserGroup.IsDefault = true;
            _UI.xbtDisscusionGroup.IsDefault = false;
            _UI.xbtMeetingGroup.IsDefault = true;
            _UI.listUserGroup.Visibility = System.Windows.Visibility.Collapsed;

            _UI.listProjectGroup.Visibility = Visibility.Collapsed;
            _UI.MeetingControl.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 会议
        /// </summary>
        void xbtMeetingGroup_Click(object sender, RoutedEventArgs e)
        {
            this._UI.xbtCreate.Visibility = Visibility.Collapsed;
            _UI.xbtUserGroup.IsDefault = true;
            _UI.xbtDisscusionGroup.IsDefault = true;
            _UI.xbtProjectGroup.IsDefault = true;
            _UI.xbtMeetingGroup.IsDefault = false;
            _UI.listUserGroup.Visibility = Visibility.Collapsed;
            _UI.listProjectGroup.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Collapsed;

            _UI.MeetingControl.Visibility = Visibility.Visible;
            // The meeting view model is created once, using the MeetingService from the IoC
            // container. Every later click reuses it and starts another meeting-info fetch.
            if (!(_UI.MeetingControl.DataContext is MainMeetingModel))
            {
                _UI.MeetingControl.DataContext = new MainMeetingModel(GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MeetingService>());
            }
            (_UI.MeetingControl.DataContext as MainMeetingModel).StartGetMeetingInfo();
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
            _UI.xbtMeetingGroup.IsDefault = true;
            _UI.listProjectGroup.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Collapsed;
            _UI.MeetingControl.Visibility = Visibility.Collapsed;

            _UI.listUserGroup.Visibility = System.Windows.Visibility.Visible;
        }

        void tvOrganList_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Re-raises the wheel input as a plain MouseWheelEvent on the tree, with timestamp 1
            // and the same delta.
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
            // Shows a fixed prompt. RefreshUI's OpenMessageBoxWindows case calls this with null
            // arguments.
            PromptMsg("消息盒子功能正在开发中...");
        }






        void window_activated(object sender, EventArgs e)
        {
            // Every activation also brings the native window to the foreground.
            SetForegroundWindow(_mainHandle);
        }

        void WMbtClose_Click(object sender, EventArgs e)
        {
            // The close button's behavior depends on the saved CloseMainAction setting.
            CloseMainAction closeAction = AppInitProxy.Instance.CloseMainAction;
            switch (closeAction)
            {
                case CloseMainAction.Default:
                case CloseMainAction.Prompt:
                    // Default and Prompt show the modal tip window. Its Tag holds "Min", "Close"
                    // or "Cancel" once ShowDialog returns.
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
                            // Releases the single-instance mutex and closes the window. Unlike the
                            // Close setting, this path neither logs out nor calls
                            // Environment.Exit.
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
                    // Logs out, removes the tray mediator and releases the mutex before closing.
                    // Environment.Exit then ends the process with the current exit code.
                    XMPPServerProxy.Instance.LoginOut();
                    _facde.RemoveMediator(MediatorNameTypeEnum.AppNotifyIconMediator.ToString());
                    new IsUserLogin().UnLogin(App.SystemMutex);
                    _UI.Close();
                    Environment.Exit(Environment.ExitCode);
                    break;
                case CloseMainAction.Min:
                    // Minimizing hides the window, so it leaves the taskbar rather than becoming a
                    // taskbar button.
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
            // active tab and true the inactive ones, and exactly one of the four lists is
            // visible.
            _UI.xbtUserGroup.IsDefault = false;
            // Discussion, project and meeting buttons start in the inactive state.
            _UI.xbtDisscusionGroup.IsDefault = true;
            _UI.xbtProjectGroup.IsDefault = true;
            _UI.xbtMeetingGroup.IsDefault = true;
        }

        private void ListUserGroupOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            // Double-clicking a group row sends OpenGroupWindow with the group's name.
            DoubleOpenGroupWindow("OpenGroupWindow", args);
        }

        #region 群列表右键菜单

        public void sendmsg_group_menu_Click(object sender, EventArgs e)
        {

            // Context-menu sends act on the selected item. With no selection, or a selection that
            // is not a GroupInfoModelBase, nothing is sent.
            GroupInfoModelBase group = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
            if (group == null)
            {
                return;
            }
            SendNotification(NotificationsEnum.OpenGroupWindow, group.GroupName);
        }


        /// <summary>
        /// 考虑到不同类型的列表，此处抽象出一个打开各种俱乐部类型的 "俱乐部窗口" 的通用方法。
        /// </summary>
        /// <param name="command"></param>
        /// <param name="args"></param>
        private void DoubleOpenGroupWindow(string command, MouseButtonEventArgs args)
        {

            // Walks up from the clicked element to its ListViewItem; clicks on empty list space
            // find none and are left to default handling.
            ListViewItem item = (VisualUpwardSearch<ListViewItem>(args.OriginalSource as DependencyObject) as ListViewItem);
            if (item == null)
            {
                return;
            }
            // The event is marked handled, so the row is selected by code. Only the second click
            // (ClickCount 2) opens the window, e.g. on a click count of 1 the row is just
            // selected.
            args.Handled = true;
            item.IsSelected = true;
            if (args.ClickCount == 2)
            {
                GroupInfoModelBase group = item.DataContext as GroupInfoModelBase;
                if (group == null)
                {
                    return;
                }
                // The command string is sent as the notification name with the group's GroupName
                // as body, and RefreshUI turns it into CreateWindow.
                SendNotification(command, group.GroupName);

            }
        }

        #endregion

        #region 讨论组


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
        /// 提示退出多人物组
        /// </summary>
        /// <returns></returns>
        public bool ShowExitMutlcDiscussDialog(string text)
        {
            // True only when the user picks OK; any other result counts as declining.
            return ShowDialogResult(text, "提示") == MessageBoxResult.OK;
        }

        /// <summary>
        /// Asks for confirmation first. The "_exitDiscuss" notification calls ExitDiscussGroup
        /// directly without this dialog.
        /// </summary>
        public void ExitDiscuss(GroupInfoModelBase info)
        {
            string text = string.Empty;
            if (info == null)
            {
                text = string.Format("请选择您要退出的讨论组。");
                ShowDialog(text, "提示");
                return;
            }
            text = string.Format("您确定要退出讨论组: {0} 吗？", info.NodeName);
            if (ShowDialogResult(text, "提示") == MessageBoxResult.OK)
            {
                ExitDiscussGroup(info);
            }
        }

        private void ExitDiscussGroup(GroupInfoModelBase info)
        {
            // Leaving a discussion group is refused while offline, since the request goes through
            // the XMPP connection.
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                string text = string.Format("离线状态不能退出讨论组。");
                ShowDialog(text, "提示");
                return;
            }
            exitDiscussName = info.NodeName;
            // The exit is sent as an asynchronous request, and the result arrives in
            // ExitGroupCallBack.
            XMPPServerProxy.Instance.GroupExit(info.GroupName, new Action<agsXMPPNet.EventArg.XmppIqReturnEventArgs>(ExitGroupCallBack));
        }

        public void ExitGroupCallBack(agsXMPPNet.EventArg.XmppIqReturnEventArgs arg)
        {
            // Only a non-success status is reported; success shows nothing.
            if (arg.Status != IqReceiveStatus.Success)
            {
                string text = string.Format("退出讨论组{0}失败，请重新在试。", exitDiscussName);
                ShowDialog(text, "提示");
            }
        }
        #endregion 讨论组

        /// <summary>
        /// Matches the exact type only, so a subclass of T is skipped. Returns null when the root
        /// is passed without a match, and callers cast the result.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source)
        {
            while (source != null && source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);
            return source;
        }





        #region 切换皮肤


        #endregion

        #region “撤销”、“发广播”

        /// <summary>
        /// 发广播。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnSendNotice_Click(object sender, EventArgs e)
        {
            // A real click (non-null e) opens the notice window with no preset recipients. A null
            // e takes recipients from the selected group.
            if (e != null)
            {//没有事件的时候广播人传null
                CreateSendNoticeWindow(null);
            }
            else
            {
                //这个人可能在任意分组中右键"广播"
                GroupInfoModelBase group;
                // Recipients come from the group list when it is visible, otherwise from the
                // project list.
                if (this._UI.listUserGroup.Visibility == Visibility.Visible)
                {
                    group = this._UI.listUserGroup.SelectedItem as GroupInfoModelBase;
                }
                else
                {
                    group = this._UI.listProjectGroup.SelectedItem as GroupInfoModelBase;
                }
                CreateSendNoticeWindow(group.GetUserIds().ToList());
            }

            // The system menu is closed on both paths.
            _UI.pupSysMenu.IsOpen = false;
        }


        #endregion
        protected void refreshMyInfo(Object info)
        {
            // Bodies that are not a User, or belong to another user, leave the header unchanged.
            WelriLix.Common.Receive.User userInfo = info as WelriLix.Common.Receive.User;
            if (userInfo == null)
            {
                return;
            }
            if ((userInfo == null) || (userInfo.UserNo != WelriLix.proxys.UserProxy.Instance.CurrentUserNo))
            {
                return;
            }
            // Shows the name and pushes the signature into the signature logic set up in
            // RegistSubMediator.
            _UI.tb_Username.Text = userInfo.UserName;
            
            WelriLix.mediators.main.PersonSignatureLogic.Instance.SetSignature(userInfo.Sigature);
        }



        #region “消息箱读取消息”


        #endregion

        private void ShowMessage(string text)
        {
            ShowMessage(new ShowMessageResultParam() { Text = text });
        }
        private void ShowMessage(ShowMessageResultParam param)
        {
            // Uses the first active window as the dialog owner, or null when no window is active.
            Window win = null;
            foreach (Window item in Application.Current.Windows)
            {
                if (item.IsActive)
                {
                    win = item;
                    break;
                }
            }
            // The result is stored in the parameter object, which is how the Messenger sender gets
            // the answer.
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
            // Same owner search as ShowMessage, but with both OK and Cancel labels passed on.
            param.Result = DialogHelper.ShowDialogResult(win, param.Text, param.Caption, param.OkButtonStr, param.CancelButtonStr);
        }






        private void SetPiwiker()
        {
            // Runs on a background task so loading does not block the UI thread. Any exception,
            // including missing company or user data, is logged inside the task.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    PiwikHelper.Load(V8Service.Instance.ThirdUrl, XMPPServerProxy.Instance.CompanyCodeInfo.Code, UserProxy.Instance.CurrentUser.UserName, UpdateHelper.ProductCode);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("设置统计出错", ex);
                }
            });
        }






        public void Dispose()
        {
            // Removes every Messenger registration made for this instance, including those made by
            // the partial Regist hooks.
            Messenger.Default.Unregister(this);
        }

        #region 各功能区的分部方法（实现在 MainWindowMediator.Chat/Groups/Live/Apps.cs）
        /// <summary>
        /// By C# rules, each of these partial methods returns void. Any without an implementing
        /// declaration is dropped together with every call to it.
        /// </summary>
        partial void showUserInfo(String uid);
        partial void CreateWindow(string targetId, POPWindowType type);
        partial void orgTreeMenuItem_Click(int action, object param);
        partial void CreateRecevieNoticeWindow(object obj);
        partial void CreateSendNoticeWindow(List<string> members);
        partial void MiAboutOnClick(object sender, RoutedEventArgs routedEventArgs);
        partial void RegistGroupMessengers();
        partial void RegistAppMessengers();
        partial void RegistLiveMessengers();
        partial void HookChatHandlers();
        partial void HookGroupHandlers();
        partial void HookAppHandlers();
        partial void InitChatDirectories();
        partial void InitDiscussControl();
        partial void RegistAppMediators();
        partial void OpenQuickReplySet();
        partial void OpenMessageManager(object args);
        /// <summary>
        /// The ref parameters let an implementation hand back the window and mediator it creates.
        /// </summary>
        partial void CreateGroupWindow(POPWindowType type, string targetId, ref Window subwin, ref IMediator med);
        #endregion
    }
}
