/*
 * Mediator for the main window: it turns named facade notifications and MvvmLight messenger
 * messages into window operations such as opening one-to-one, group, project and discussion chats,
 * notice windows, the message manager, settings and update checks, and it handles forced logout
 * and authentication failure. RegistSubMediator registers the sub-mediators, attaches every
 * button, list and tree handler, and ends by calling OrganOk, which sets chat file folders,
 * fetches PopWindowMangerProxy, fills the group lists and shows the window. Pop-up windows are
 * looked up in PopWindowMangerProxy by a string key, so a repeated request re-activates the
 * existing window. The fields helper, winSendNotice, exitDiscussView and _workAssistView each hold
 * a single live instance and are set back to null when that instance finishes or closes. Dispose
 * removes the messenger handlers that the constructor registers.
 */
using agsXMPP;
using agsXMPP.protocol.client;
using OpenWebService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Login;
using WelriLix.core;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.Update;
using WelriLix.mvc.mediators;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using PlainObject = WelriLix.PlainObject;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Services;
using WelriLix.ViewModels;
using WelriLix.ViewModels.ChatHistory;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Main;
using WelriLix.ViewModels.MainDiscuss;
using WelriLix.ViewModels.Notice;
using WelriLix.Views;
using WelriLix.Views.ChatHistory;
using WelriLix.Views.MainDiscuss;
using WelriLix.Views.Notice;
using Action = System.Action;
using Exception = System.Exception;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using String = System.String;
using User = WelriLix.Common.Receive.User;
using Visibility = System.Windows.Visibility;

namespace WelriLix.mediators
{
    /// <summary>
    /// Implements IDisposable so that Dispose can remove the messenger registrations that the
    /// constructor adds for this instance.
    /// </summary>
    public class MainWindowMediator : MediatorBase, IDisposable
    {
        /// <summary>
        /// Same signature as orgTreeMenuItem_Click, which the window's OrgMenuItemClick event
        /// calls. action 1 opens a chat, 2 shows user info, 3 starts a discussion and 4 opens a
        /// notice window; param must be a PropertyNodeItem or the call does nothing.
        /// </summary>
        public delegate void OrgTreeMenuItemClick(int action, object param);
        public delegate void ReadMessageAndShow(agsXMPP.protocol.client.Message msg, String target);

        #region 字段
        private MainWindow1 _UI;                                            // 窗体UI 
        /// <summary>
        /// Not read or written by any method shown here.
        /// </summary>
        private List<IHasMessage> _listMessageInCatche = new List<IHasMessage>();
        /// <summary>
        /// Assigned in OrganOk. Every method that opens a pop-up dereferences it, so those methods
        /// depend on OrganOk having run first.
        /// </summary>
        private PopWindowMangerProxy _popWindowMangerProxy;                 // 窗口管理模块
        /// <summary>
        /// Captured once in OrganOk and passed to SetForegroundWindow each time window_activated
        /// fires.
        /// </summary>
        private IntPtr _mainHandle;                                         // 主窗口句柄
        private CollectionViewSource userGroup = new CollectionViewSource(); //用户分组
        private CollectionViewSource project = new CollectionViewSource();  //项目分组

        /// <summary>
        /// Built once by LstNotification and then returned as the same list object on every later
        /// call.
        /// </summary>
        private List<string> _listNotification;
        /// <summary>
        /// Set while the forced-offline popup is open so that repeated "_otherAddressLogin"
        /// notifications show only one popup; winOtherLogin_Closed clears it.
        /// </summary>
        private bool isShowPopWindow;
        /// <summary>
        /// Non-null only while an update check is running. OnLineUpdate reuses it to show the
        /// running check's window, and HelperOnUpdateDetectionCompleted sets it back to null.
        /// </summary>
        private UpdateDetection.UpdateDetectionHelper helper;
        private bool _tag;
        /// <summary>
        /// Progress window for leaving discussions; created on demand by CreateExitDiscussView and
        /// set to null when ExitDiscussHint receives IsClose.
        /// </summary>
        private ExitDiscussHintView exitDiscussView;
        /// <summary>
        /// Single instance of the work assist window; the Closed handler set in OpenWorkAssistView
        /// nulls it so the next request builds a new one.
        /// </summary>
        private WorkAssistView _workAssistView;

        /// <summary>
        /// Win32 imports. CreateWindow and window_activated pass SetActiveWindow and
        /// SetForegroundWindow an HWND taken from WindowInteropHelper to bring a WPF window to the
        /// front.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "FlashWindow")]
        public static extern bool FlashWindow(IntPtr hWnd, bool WinkIf);
        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);
        [DllImport("user32.dll")]
        private static extern IntPtr SetActiveWindow(IntPtr hWnd);

        public String succssImagePath = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/Right.png";

        private bool isDisconnect = true;

        /// <summary>
        /// Stores the display name of the discussion being left so that the asynchronous
        /// ExitGroupCallBack can name it in the failure message. A second exit started before the
        /// first callback arrives replaces the value.
        /// </summary>
        private String exitDiscussName = String.Empty;

        private String APP_WHITE_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Ico/shadeImg.ico";
        #endregion

        /// <summary>
        /// Registers under the mediator name "MainWindow". The four messenger registrations below
        /// stay active until Dispose calls Unregister(this).
        /// </summary>
        public MainWindowMediator(MainWindow1 ui) : base("MainWindow", ui)
        {
            // _UI is the base's _viewUI cast to MainWindow1, and every UI access in this class
            // goes through it.
            _UI = _viewUI as MainWindow1;
            // ShowMessage and ShowMessageResult take the same parameter type; only the token
            // decides whether the plain dialog or the OK/Cancel dialog is shown.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<PlainObject.Common.ShowMessageResultParam>(this, PlainObject.Enum.MessengerTokenEnum.ShowMessage, ShowMessage);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<PlainObject.Common.ShowMessageResultParam>(this, PlainObject.Enum.MessengerTokenEnum.ShowMessageResult, ShowMessageResult);
            // ExitDiscussHint receives progress updates and the close signal for the
            // exit-discussion progress window.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<ExitDiscussHintParam>(this, PlainObject.Enum.MessengerTokenEnum.ExitDiscussHint, ExitDiscussHint);
            // The string payload is ignored; any message with this token opens the single work
            // assist window or activates it.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Register<string>(this, PlainObject.Enum.MessengerTokenEnum.OpenWorkAssistView, OpenWorkAssistView);
        }

        public MainWindow1 getUI() {
            return this._UI;
        }



        /// <summary>
        /// 需要响应的通知
        /// </summary>
        /// <returns></returns>
        public override List<string> LstNotification()
        {
            // The list is built only on the first call, by taking the base list and adding this
            // mediator's names, so the base is asked only once.
            if (_listNotification == null)
            {
                List<string> lstNoticeM = base.LstNotification();
                // A notification has an effect only if its name appears here and also matches a
                // case label in RefreshUI. "_writeHistory" and "_socketError" are listed, but
                // their cases in RefreshUI do nothing.
                lstNoticeM.Add("_promptMsgByUI");
                lstNoticeM.Add("_refreshUserInfo");
                lstNoticeM.Add("_showUserInfo");
                lstNoticeM.Add("_writeHistory");
                lstNoticeM.Add("_openDiscussWindow");
                lstNoticeM.Add("OpenChatWindow");
                lstNoticeM.Add("OpenGroupWindow");
                lstNoticeM.Add("OpenReceiveNoticeWindow");
                lstNoticeM.Add("_openMessageManager");

                lstNoticeM.Add("QuickReplyMainNavigation"); //打开自动回复界面
                lstNoticeM.Add("_exitDiscuss");
                lstNoticeM.Add("_otherAddressLogin");
                lstNoticeM.Add("_isWindowTop");
                lstNoticeM.Add("_isAutoHideWindow");
                lstNoticeM.Add("OpenMessageBoxWindows");
                lstNoticeM.Add("_orgDataUpdateOk");
                lstNoticeM.Add("_socketError");
                lstNoticeM.Add("_authError");

                lstNoticeM.Add("OnLineUpdate");
                lstNoticeM.Add("UserHeaderChanged");
                lstNoticeM.Add("OpenAboutWindow");
                lstNoticeM.Add("ProjectGroupTalking");
                _listNotification = lstNoticeM;
            }
            return _listNotification;
        }

        /// <summary>
        /// 响应通知的地方
        /// </summary>
        /// <param name="action"></param>
        public override void RefreshUI(INotification action)
        {
            // The base handling runs first. After that the notification type is converted to a
            // string and matched against the literal names below, and an unmatched name does
            // nothing.
            base.RefreshUI(action);
            String actionName = action.GetNotificationType().ToString();
            switch (actionName)
            {
                case "_promptMsgByUI":
                    // Calls ToString on the body, so a null body throws a NullReferenceException;
                    // the string is shown in a "提示" dialog through ShowDialog.
                    this.PromptMsg(action.GetBody().ToString());
                    break;
                case "_refreshUserInfo":
                    //基本信息
                    refreshMyInfo(action.GetBody());
                    break;
                case "_orgDataUpdateOk":
                    // Runs the same pair of steps as OrganOk: it turns message reading back on and
                    // asks for "loadUserInfo" for the current user number.
                    XMPPServerProxy.Instance.IsReadMessage = true;
                    SendNotification("loadUserInfo", UserProxy.Instance.CurrentUserNo);
                    break;
                case "_showUserInfo":
                    showUserInfo(action.GetBody().ToString());
                    break;
                case "_writeHistory":
                    //消息入库已由message 负责。
                    break;
                case "_openDiscussWindow":
                    // For all four window notifications the body's string form is the target id.
                    // CreateWindow uses that id both to validate the target and as the window key.
                    CreateWindow(action.GetBody().ToString(), POPWindowType.DicussGroupTalkwin);
                    break;
                case "OpenChatWindow":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.TalkWin);
                    break;
                case "ProjectGroupTalking":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.ProjectGroupTalkWin);
                    break;
                case "OpenGroupWindow":
                    CreateWindow(action.GetBody().ToString(), POPWindowType.GroupTalkWin);
                    break;
                case "OpenReceiveNoticeWindow":
                    this.CreateRecevieNoticeWindow(action.GetBody());
                    break;
                case "_openMessageManager":
                    OpenMessageManager(action.GetBody() as messagemanager.ShowMessageRecordArgs);
                    break;
                case "QuickReplyMainNavigation":
                    // OpenSystemSet returns true on both of its paths, so the delayed quick-reply
                    // navigation always runs after the settings window is shown.
                    if (this.OpenSystemSet())
                    {
                        //延迟100豪秒再打开，保证打开系统设置不在最前面
                        ThreadPool.QueueUserWorkItem(m =>
                        {
                            Thread.Sleep(100);
                            getUI().Dispatcher.BeginInvoke(new Action(() =>
                            {
                                SendNotification("QuickReplyNavigation", null);
                            }));
                        });
                    }
                    break;
                case "_exitDiscuss":
                    // The body must be a GroupInfoModelBase, because ExitDiscussGroup reads its
                    // NodeName and GroupName once the user is online.
                    this.ExitDiscussGroup(action.GetBody() as GroupInfoModelBase);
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
                case "OpenMessageBoxWindows":  //打开消息对话框记录
                    // Null sender and args are passed because btnMessageBox_Click ignores both.
                    btnMessageBox_Click(null, null);
                    break;
                case "_socketError":
                    break;
                case "LoginTimeOut":
                    // Logs whether the connection is still up and the login user name, logs out,
                    // and then shows a prompt only when auto-connect is off. With auto-connect on,
                    // the logout happens without a prompt.
                    LogHelper.SaveLogInfo(GetType(), "#310#某些重要数据获取超时或失败# connected?" + XMPPServerProxy.Instance.IsConnected() + ",name=" +
                        XMPPServerProxy.Instance.GetLoginUser().UserName, LogHelper.LogLevel.Info);
                    XMPPServerProxy.Instance.LoginOut();

                    if (!XMPPServerProxy.Instance.IsAutoConnect)
                    {
                        PromptMsg("连接服务器失败或超时，请稍后登录。");
                        break;
                    }
                    break;

                case "_authError":
                    // Default text, used unless the body is a LoginAuthErrorInfo with a non-empty
                    // ErrorMessage.
                    var errorStr = "登录失败，您的密码可能已经被修改，请重新登录。";
                    var authError = action.GetBody() as PlainObject.MvcModel.LoginAuthErrorInfo;
                    if (authError != null)
                    {
                        //错误信息提示
                        if (!string.IsNullOrEmpty(authError.ErrorMessage))
                            errorStr = authError.ErrorMessage;
                    }
                    // The message is shown before Shutdown(-1) ends the application with exit code
                    // -1.
                    PromptMsg(errorStr);
                    //关闭程序
                    System.Windows.Application.Current.Shutdown(-1);
                    break;

                //在线更新检查
                case "OnLineUpdate":
                    //系统启动更新检查!
                    OnLineUpdate(null);
                    break;

                case "UserHeaderChanged":
                    // Only a change to the logged-in user's picture redraws the 40-pixel online
                    // header; changes for other users are ignored here.
                    if (action.GetBody().ToString() == UserProxy.Instance.CurrentUser.UserNo)
                    {
                        _UI.imgHeader.Source = UserIconProxy.Instance.GetUserFrame(UserProxy.Instance.CurrentUser,
                                                                                   PlainObject.Enum.UserState.Online,
                                                                                   PlainObject.Enum.ImageSize.Size40, false);
                    }
                    break;
                case "OpenAboutWindow":
                    MiAboutOnClick(null, null);
                    break;
            }
        }

        /// <summary>
        /// Startup step run once at the end of RegistSubMediator. The static ChatProcess2 folders
        /// are set before any chat window can open, and the window proxy is fetched before anything
        /// that opens a pop-up. After that it subscribes to connection changes, fills the lists,
        /// loads the current user, shows the window and registers the hotkey mediator last.
        /// </summary>
        private void OrganOk()
        {

            ChatProcess2.TempSaveDir = UserProxy.Instance.GetUserTempFileDirectory();
            ChatProcess2.FileSaveDir = UserProxy.Instance.GetReceiveFileDirectory();
            ChatProcess2.ImageSaveDir = UserProxy.Instance.GetReceiveImageDirectory();
            ChatProcess2.SmallImageDir = UserProxy.Instance.GetSmallImageDirectory();
            ChatProcess2.VoiceSaveDir = UserProxy.Instance.GetReceiveVoiceImageDirectory();

            // The proxy comes from the facade by name; all later window lookups and creations use
            // this reference.
            _popWindowMangerProxy = _facde.GetProxy("PopWindowMangerProxy") as PopWindowMangerProxy;

            // Connection changes arrive through _xmppServerProxy_ReceiveConnectChanged: a
            // disconnect marks the user offline and a started session starts the incremental data
            // update.
            XMPPServerProxy.Instance.ReceiveConnectChanged += new XMPPServerProxy.ReceiveConnectChangedHandel(_xmppServerProxy_ReceiveConnectChanged);

            //加载项目组 与 用户组
            this.SetGroupItemSource();
            this.SetProjectItemSource();

            //加载讨论组
            _UI.DiscussControl.DataContext = new ViewModels.MainDiscuss.MainDiscussViewModel();


            // Registered here so that the screenshot mediator can use the main window once it
            // exists.
            facde.RegistMediator(new MainScreenShotMedistor(this._UI));
            //更新自己的信息
            this.refreshMyInfo(UserProxy.Instance.CurrentUser);
            facde.SendNotification("loadUserInfo", UserProxy.Instance.CurrentUserNo);
            // Setting IsReadMessage to true is also done by the "_orgDataUpdateOk" branch of
            // RefreshUI.
            XMPPServerProxy.Instance.IsReadMessage = true;
            _UI.imgHeader.Source = UserIconProxy.Instance.GetUserFrame(UserProxy.Instance.CurrentUser,
                                                                       PlainObject.Enum.UserState.Online,
                                                                       PlainObject.Enum.ImageSize.Size40, false);

            // The HWND read here is stored in _mainHandle and reused by window_activated.
            WindowInteropHelper h = new WindowInteropHelper(_UI);
            _mainHandle = h.Handle;
            SetForegroundWindow(_mainHandle);

            // The window is shown before SetWindowIsTop applies the saved topmost setting and
            // activates it.
            _UI.Show();
            SetWindowIsTop();
            facde.RegistMediator(new MainHotKeyMediator(_UI));
        }

        private void SetGroupItemSource()
        {
            // GroupFactory.GetGroupItems filters by the prefix passed in. The user group list uses
            // "group_" and the project list uses "third_".
            _UI.listUserGroup.ItemsSource = GroupFactory.GetGroupItems("group_");
        }

        private void SetProjectItemSource()
        {
            _UI.listProjectGroup.ItemsSource = GroupFactory.GetGroupItems("third_");
        }

        private void SetMeetingGroupItemSource()
        {
        }

        /// <summary>
        /// 设置主窗口是否置顶
        /// </summary>
        private void SetWindowIsTop()
        {
            // Topmost comes from the saved AppInitProxy setting. The "_isWindowTop" notification
            // calls this again after that setting changes.
            _UI.Topmost = AppInitProxy.Instance.IsWindowTop;
            _UI.Activate();
        }

        /// <summary>
        /// 账号在其他地点登录
        /// </summary>
        private void OtherAddressLogin()
        {
            // Repeated calls while the popup is open return at once, so at most one forced-offline
            // popup exists at a time.
            if (isShowPopWindow)
            {
                return;
            }
            isShowPopWindow = true;
            MessagePopup winOtherLogin = new MessagePopup("您的账号在另一地点登录，您被迫下线。\r\n如果这不是您本人的操作，那么您的密码可能已泄露。", "下线通知", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
            // OK is relabelled as re-login and Cancel as exit; winOtherLogin_Closed acts on those
            // two results.
            winOtherLogin.SetButtonContent("重新登录", "退出程序");
            winOtherLogin.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            winOtherLogin.Topmost = true;
            winOtherLogin.ShowInTaskbar = true;
            winOtherLogin.Closed += winOtherLogin_Closed;
            // Show is non-modal, so RefreshUI returns at once and the user's choice is handled
            // later in winOtherLogin_Closed.
            winOtherLogin.Show();
        }

        private void winOtherLogin_Closed(object sender, EventArgs e)
        {
            var winOtherLogin = sender as MessagePopup;
            // The handler detaches itself so the closed popup no longer refers to this mediator.
            winOtherLogin.Closed -= winOtherLogin_Closed;
            if (winOtherLogin.DialogResult == MessageBoxResult.OK)
            {
                //重新登录
                XMPPServerProxy.Instance.StatusChanged(UserStatusProxy.Instance.PreviousStatus);
            }
            else if (winOtherLogin.DialogResult == MessageBoxResult.Cancel)
            {
                //退出程序
                XMPPServerProxy.Instance.LoginOut();
                System.Windows.Application.Current.Shutdown();
            }
            // Cleared after either choice, and also when the popup closes with any other result,
            // so a later forced logout can show a new popup.
            isShowPopWindow = false;
        }

        private void _xmppServerProxy_ReceiveConnectChanged(XmppConnectionState state)
        {
            // Only Disconnected and SessionStarted are acted on; every other connection state is
            // ignored.
            switch (state)
            {
                case XmppConnectionState.Disconnected:
                    // The status proxy is told the user is offline. The create-group,
                    // create-discussion, modify and exit-discussion actions check this state
                    // before they run.
                    UserStatusProxy.Instance.SetCurUserStatus(PlainObject.Enum.UserState.Offline);
                    break;
                case XmppConnectionState.SessionStarted:
                    // Each started session, including one after a reconnect, runs
                    // OnLineRefreshDataHelper.StartUpdateData.
                    GetIncreaUpdate();
                    break;
            }
        }

        private void GetIncreaUpdate()
        {
            //增量数据更新
            OnLineRefreshDataHelper.StartUpdateData();
        }

        private void PromptMsg(String content)
        {
            // All prompts in this class use the title "提示" through the base ShowDialog.
            ShowDialog(content, "提示");
        }

        /// <summary>
        /// Setup order: signature logic and the organization tree first, then the sub-mediators,
        /// then every UI event handler. OrganOk runs last because it shows the window. The
        /// online-customer menu item is made visible only when CommonDataHelper.UserType is 1.
        /// </summary>
        protected override void RegistSubMediator()
        {
            //加载组织机构用户组数
            WelriLix.mediators.main.PersonSignatureLogic.Instance.SetUI(_UI.txtBox_DictumBox, _UI.border_DictumBox);
            // Binds the tree straight to the proxy's OrganizationTree, so any changes made through
            // that collection appear in the tree.
            _UI.tvOrganList.ItemsSource = OrganizationDataProxy.Instance.OrganizationTree;

            //添加右击菜单
            _UI.OrgMenuItemClick += orgTreeMenuItem_Click;

            AppNotifyIconMediator appNotityIconMediator = new AppNotifyIconMediator(_UI);
            // Both are static events, and both route to
            // MessagRecivedBoxMediatorOnReadMessageEvent, which opens the chat, group or notice
            // window that fits the message's type.
            AppNotifyIconMediator.ReadMessage += MessagRecivedBoxMediatorOnReadMessageEvent;
            MessagRecivedBoxMediator.ReadMessageEvent += MessagRecivedBoxMediatorOnReadMessageEvent;
            _facde.RegistMediator(appNotityIconMediator);

            // Registered with the facade so that it receives notifications; MainSearchMediator
            // below is only constructed.
            facde.RegistMediator(new MainUserStateMediator(_UI));
            //加载搜索区域
            new MainSearchMediator(_UI);

            #region 事件点击绑定
            //窗体被激活
            _UI.Activated += window_activated;

            //用户组的添加
            _UI.spCreateUserGroupMenuItem.Click += this.addUserGroup_Click;
            //讨论组的添加 
            _UI.spCreateDiscusssionMenuItem.Click += this.addDiscussGroup_Click;

            //群组的缩放
            _UI.xbtUserGroup.Click += this.xbtUserGroup_Click;

            _UI.xbtProjectGroup.Click += this.xbtProjectGroup_Clcik;
            _UI.xbtDisscusionGroup.Click += this.xbtDisscusionGroup_Click;

            //窗口的关闭与最小化
            _UI.WMbtClose.Click += this.WMbtClose_Click;
            _UI.WMbtMin.Click += this.WMbtMin_Click;

            //在组织结构视图鼠标移动过程中
            _UI.tvOrganList.PreviewMouseLeftButtonDown += tvOrganList_PreviewMouseLeftButtonDown;

            _UI.listProjectGroup.PreviewMouseLeftButtonDown += ListProjectGroup_PreviewMouseLeftButtonDown; //项目群组列表被选中
            _UI.listUserGroup.PreviewMouseLeftButtonDown += this.ListUserGroupOnPreviewMouseLeftButtonDown;   //用户群组被选中

            //历史会话列表中鼠标的移动过程中
            _UI.historyList.PreviewMouseLeftButtonDown += this.HistoryListOnPreviewMouseLeftButtonDown;

            //搜鼠标左键被按下
            _UI.MouseDown += _UI_MouseDown;

            //点击个人头像 转到个人信息
            _UI.tb_Username.MouseLeftButtonDown += tb_Username_MouseLeftButtonDown;

            _UI.miSendNotice.Click += this.btnSendNotice_Click;
            //设置按钮
            _UI.skinButton.Click += this.skinButton_Click;
            _UI.miMessageManage.Click += this.btnMessageManger_Click;
            _UI.miSystemSet.Click += this.btnSystemSet_Click;
            _UI.btnMessageBox.Click += this.btnMessageBox_Click;

            // Replaces the .ico path set in the field initializer with a PNG path.
            APP_WHITE_ICON = "pack://application:,,,/WelriLix.Theme;Component/Default/Images/Png/whiteheader.png";

            MainSystemStateMediator mainSystemStateMediator = new MainSystemStateMediator(_UI);

            facde.RegistMediator(mainSystemStateMediator);

            // Sets the tab buttons to the user-group tab as the starting state.
            InitalGroupListXButtonEnable();

            //应用中心
            _UI.btnAppCentor.Click += BtnAppCentorOnClick;
            _UI.btnSysMenu.Click += BtnSysMenuOnClick;
            _UI.miAbout.Click += MiAboutOnClick;
            _UI.miUpdate.Click += MiUpdateOnClick;
            _UI.miUpdatePassword.Click += MiUpdatePasswordOnClick;
            _UI.miExit.Click += MiExitOnClick;
            _UI.miOnlineCustom.Click += MiOnlineCustomOnClick;
            #endregion

            //加载在线服务器数据---用户、群组数据
            OrganOk();

            // The item is hidden for any UserType other than 1.
            _UI.miOnlineCustom.Visibility = (CommonDataHelper.UserType == 1) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void MiOnlineCustomOnClick(object sender, RoutedEventArgs e)
        {
            // Builds the request from the company info held by XMPPServerProxy and the current
            // user's number and name. The organization name and title are sent as empty strings.
            WebServiceClass webServiceClass = new OpenWebService.WebServiceClass();
            Json_WebServicePara webServicePara = new OpenWebService.Json_WebServicePara();
            webServicePara.c_cf_pdName = "DrareRen-PC-MSG";
            webServicePara.c_cf_zdName = "DrareRen";
            webServicePara.c_cf_cusCode = XMPPServerProxy.Instance.CompanyCodeInfo.Code;
            webServicePara.c_cf_cusFullName = XMPPServerProxy.Instance.CompanyCodeInfo.CompanyName;
            webServicePara.c_org = XMPPServerProxy.Instance.CompanyCodeInfo.ShortName;
            webServicePara.c_tags = XMPPServerProxy.Instance.CompanyCodeInfo.Province;
            webServicePara.c_cf_userCode = UserProxy.Instance.CurrentUser.UserNo;
            webServicePara.c_cf_city = XMPPServerProxy.Instance.CompanyCodeInfo.City;
            webServicePara.c_cf_orgName = "";
            webServicePara.c_cn_title = "";
            webServicePara.c_name = UserProxy.Instance.CurrentUser.UserName;
            webServiceClass.OpenWebService(webServicePara, 0, "APP_KEY_PLACEHOLDER");
        }

        private void ListProjectGroup_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            // A double click on a project group sends "ProjectGroupTalking", which CreateWindow
            // handles with the project group window type.
            DoubleOpenGroupWindow("ProjectGroupTalking", args);
        }

        private void xbtProjectGroup_Clcik(object sender, RoutedEventArgs e)
        {
            // In the three tab handlers IsDefault is false for the selected tab and true for the
            // other two, and exactly one of the three lists stays visible. The create button is
            // hidden only on the project tab.
            _UI.xbtCreate.Visibility = Visibility.Collapsed;
            _UI.xbtUserGroup.IsDefault = true;
            _UI.xbtDisscusionGroup.IsDefault = true;
            _UI.listUserGroup.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Collapsed;

            _UI.listProjectGroup.Visibility = Visibility.Visible;
            _UI.xbtProjectGroup.IsDefault = false;
        }

        private void MiExitOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Closes the system menu popup, then runs the same path as the window's close button.
            _UI.pupSysMenu.IsOpen = false;
            WMbtClose_Click(null, null);
        }

        private void MiUpdatePasswordOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = false;
            //帐号修改
            Process.Start(GetFileURL.GetUpdatePasswordUrl(CommonDataHelper.ThirdUrl, V8Service.Instance.Token, true));
        }

        private void MiUpdateOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = false;
            OnLineUpdate(null);   //统一更新入口
        }

        //主界面更新入口
        private void OnLineUpdate(string headerinfo = null)
        {
            // While a check is in progress, another request only shows the running check's window
            // rather than starting a second check.
            if (helper != null)
            {
                helper.ShowUpdateActiveWindow();
                return;
            }

            helper = new UpdateDetection.UpdateDetectionHelper();
            //更新完成时的处理
            helper.UpdateDetectionCompleted += HelperOnUpdateDetectionCompleted;
            //更新状态的提示信息记录下来
            helper.UpdateDetectionHint += HelperOnUpdateDetectionHint;
            // Passes UpdateHelper.Uploading to the helper; the completion handler sets it back to
            // null.
            helper.UploadingFunc = UpdateHelper.Uploading;
            var versioncode = XMPPServerProxy.Instance.CompanyCodeInfo?.CompanyVersion;

            // Starts the check against DataService's server URL, passing false and header info
            // built from the login client's address. The result arrives in
            // HelperOnUpdateDetectionCompleted.
            helper.GetDependProVersionCode(DataService.Instance.ServerUrl, false, DrarerenNewUpdateHelper.Instance.GetUpdateHeaderInfo(DataService.Instance.LoginClient.GetAddress()));
        }

        private void HelperOnUpdateDetectionHint(Type type, string msg)
        {
            LogHelper.WriteLog(type, msg);
        }

        private void HelperOnUpdateDetectionCompleted(object sender, UpdateDetection.Model.UpdateArgs e)
        {
            // The handlers are detached before helper is cleared, so the finished helper keeps no
            // references to this mediator and the next OnLineUpdate starts from scratch.
            helper.UpdateDetectionCompleted -= HelperOnUpdateDetectionCompleted;
            helper.UpdateDetectionHint -= HelperOnUpdateDetectionHint;
            helper.UploadingFunc = null;
            //点过取消后，当天不再提示
            if (e.Status == UpdateDetection.Enum.UpdateStatus.VersionUnknownCancel
                || e.Status == UpdateDetection.Enum.UpdateStatus.Cancel
                || e.Status == UpdateDetection.Enum.UpdateStatus.CanceInUpdagteIng
                )
            {
                // Three statuses count as a cancel: VersionUnknownCancel, Cancel and
                // CanceInUpdagteIng. For any of them the new version is recorded through
                // SetTodayIsCancelUpdate.
                LogHelper.Info($"#694-1#,update.cancel.# status={e.Status},new-version={helper.ProductVersionNew}");
                DrarerenNewUpdateHelper.Instance.SetTodayIsCancelUpdate(false, helper.ProductVersionNew);
            }

            // helper is cleared only after ProductVersionNew has been read above, because the
            // cancel branch needs it.
            helper = null;
            if (!string.IsNullOrEmpty(e.ErrorMessage))
            {
                LogHelper.WriteLog(GetType(), "更新中出现的问题：" + e.ErrorMessage);
            }

            if (e.IsExit)
            {
                // When the update result asks for exit, the process ends at once with code 0.
                Environment.Exit(0);
            }
        }

        private void MiAboutOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            _UI.pupSysMenu.IsOpen = false;
            // Each click builds a new about window and mediator. ShowDialog is modal and owned by
            // the main window, so this call blocks until the window closes.
            WinAbout winAbout = new WinAbout();
            WelriLix.mvc.mediators.WinAboutMediator winAboutMediator = new WelriLix.mvc.mediators.WinAboutMediator(winAbout);
            _facde.RegistMediator(winAboutMediator);
            winAbout.Owner = getUI();
            winAbout.ShowDialog();
        }

        private void BtnSysMenuOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // The same button opens and closes the system menu popup; each menu item handler also
            // closes it.
            _UI.pupSysMenu.IsOpen = !_UI.pupSysMenu.IsOpen;
        }
        /// <summary>
        /// 进入应用中心
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="routedEventArgs"></param>
        private void BtnAppCentorOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Looks up the app center by its type name. A new window is created only when the
            // window does not exist yet and AppInitProxy returns a non-empty app center address;
            // otherwise a failure prompt is shown.
            Window win = _popWindowMangerProxy.GetWindow(POPWindowType.AppCentor.ToString());
            if (win == null)
            {
                if (string.IsNullOrEmpty(AppInitProxy.Instance.GetServer(PlainObject.Enum.AddressKeyEnum.WelriLix_AppCentor, "应用中心")))
                {
                    ShowDialog("获取应用中心信息失败。", "提示");
                    return;
                }
                win = _popWindowMangerProxy.CreateInstance(POPWindowType.AppCentor, POPWindowType.AppCentor.ToString());
                WelriLix.mvc.mediators.AppCenter.AppCenterMediator appCenterMediator = new mvc.mediators.AppCenter.AppCenterMediator(win as WinAppCenter);
                _facde.RegistMediator(appCenterMediator);
            }
            else if (win.WindowState == WindowState.Minimized)
            {
                // An existing minimized window is restored before Activate and Show bring it
                // forward.
                win.WindowState = WindowState.Normal;
            }
            win.Activate();
            win.Show();


        }

        private void tb_Username_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Reuses the org-tree handler with action 2, which opens the user info window for the
            // node's id. If no node exists for the current user, the handler does nothing.
            var type = 2;//静态数据
            PropertyNodeItem item = OrganizationDataProxy.GetUserNodeItem(UserProxy.Instance.CurrentUserNo);
            orgTreeMenuItem_Click(type, item);
        }

        private void _UI_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking anywhere in the window while the signature box has focus moves focus to the
            // next element, which takes focus off the signature box.
            if (_UI.txtBox_DictumBox.IsFocused)
            {
                TraversalRequest request = new TraversalRequest(FocusNavigationDirection.Next);
                var el = Keyboard.FocusedElement as UIElement;
                if (el != null)
                {
                    //将焦点设置到下一个对象
                    el.MoveFocus(request);
                }
            }
        }

        /// <summary>
        /// 点击群组的讨论组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void xbtDisscusionGroup_Click(Object sender, RoutedEventArgs e)
        {
            // Selects the discussion tab: the create button is shown, only DiscussControl stays
            // visible and its button is the one with IsDefault false.
            _UI.xbtCreate.Visibility = Visibility.Visible;
            _UI.xbtProjectGroup.IsDefault = true;
            _UI.xbtUserGroup.IsDefault = true;

            _UI.xbtDisscusionGroup.IsDefault = false;
            _UI.listUserGroup.Visibility = Visibility.Collapsed;
            _UI.listProjectGroup.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Visible;
        }

        private void xbtUserGroup_Click(Object sender, RoutedEventArgs e)
        {
            // Selects the user group tab. It sets the same states as InitalGroupListXButtonEnable
            // and also shows only the user group list.
            _UI.xbtCreate.Visibility = Visibility.Visible;
            _UI.xbtProjectGroup.IsDefault = true;
            _UI.xbtUserGroup.IsDefault = false;
            _UI.xbtDisscusionGroup.IsDefault = true;
            _UI.listProjectGroup.Visibility = Visibility.Collapsed;
            _UI.DiscussControl.Visibility = Visibility.Collapsed;
            _UI.listUserGroup.Visibility = Visibility.Visible;

        }

        private void tvOrganList_PreviewMouseWheel(Object sender, MouseWheelEventArgs e)
        {
            // Re-raises the wheel event on the organization tree as a TreeView MouseWheelEvent
            // with the original delta, using 1 as the timestamp and the sender as the source.
            MouseWheelEventArgs arg = new MouseWheelEventArgs(e.MouseDevice, 1, e.Delta);
            arg.RoutedEvent = TreeView.MouseWheelEvent;
            arg.Source = sender;
            _UI.tvOrganList.RaiseEvent(arg);
        }

        private void tvOrganList_MouseWheel(Object sender, MouseWheelEventArgs e) { }
        private void scrollView_Organ_MouseWheel(Object sender, MouseWheelEventArgs e) { }

        private void btnMessageBox_Click(object sender, RoutedEventArgs e)
        {
            // Only shows a prompt that the message box feature is in development; no window is
            // opened.
            PromptMsg("消息盒子功能正在开发中...");
        }

        private void btnSystemSet_Click(object sender, RoutedEventArgs e)
        {
            _UI.pupSysMenu.IsOpen = false;
            OpenSystemSet();
        }

        /// <summary>
        /// Finds or creates the settings window by its type name. Only a new window gets a mediator
        /// and the main window as owner, and an existing minimized one is restored first. Both
        /// paths return true.
        /// </summary>
        private Boolean OpenSystemSet()
        {
            bool result = true;
            var sysForm = _popWindowMangerProxy.GetWindow(POPWindowType.SystemSettings.ToString());
            if (sysForm == null)
            {
                sysForm = _popWindowMangerProxy.CreateInstance(POPWindowType.SystemSettings, POPWindowType.SystemSettings.ToString());
                facde.RegistMediator(new WinSystemSettingsMediator(sysForm as WinSystemSettings));
                sysForm.Owner = getUI();
                //特别为快捷键做的设置
                result = true;
            }
            else
            {
                if (sysForm.WindowState == WindowState.Minimized)
                    sysForm.WindowState = WindowState.Normal;
                result = true;
            }
            sysForm.Activate();
            sysForm.Show();
            return result;
        }
        /// <summary>
        /// 消息管理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnMessageManger_Click(object sender, RoutedEventArgs e)
        {
            // Opens the message manager with no record to select, then closes the system menu.
            OpenMessageManager();
            _UI.pupSysMenu.IsOpen = false;

        }
        /// <summary>
        /// 打开消息管理
        /// </summary>
        public void OpenMessageManager(messagemanager.ShowMessageRecordArgs args = null)
        {
            // Single message manager window. On creation args go to the new mediator; on reuse the
            // mediator is fetched from the facade by the name "MessageManage" and given args the
            // same way. Null args opens it without selecting a record.
            var winmessagemanager = _popWindowMangerProxy.GetWindow(POPWindowType.MessageManage.ToString());

            if (winmessagemanager == null)
            {
                winmessagemanager = _popWindowMangerProxy.CreateInstance(POPWindowType.MessageManage, POPWindowType.MessageManage.ToString());
                var mediator = new MessageManageMediator(winmessagemanager as MessageManage);
                _facde.RegistMediator(mediator);
                winmessagemanager.Owner = getUI();
                if (args != null)
                    mediator.ShowMessageRecord(args);
            }
            else
            {
                var mediator = _facde.GetMediator("MessageManage") as MessageManageMediator;
                if (winmessagemanager.WindowState == WindowState.Minimized)
                    winmessagemanager.WindowState = WindowState.Normal;
                if (args != null)
                    mediator.ShowMessageRecord(args);
            }
            winmessagemanager.Activate();
            winmessagemanager.Show();
        }

        /// <summary>
        /// 组织机构树的点击
        /// </summary>
        /// <param name="action"></param>
        /// <param name="param"></param>
        private void orgTreeMenuItem_Click(Int32 action, Object param)
        {
            // Any param that is not a PropertyNodeItem is ignored, whatever the action.
            var node = param as PropertyNodeItem;
            if (node == null)
            {
                return;
            }

            var isUserNode = node.isUserNode;
            if (action == 1)   //对话
            {
                // false opens a one-to-one chat with the node's id.
                ChatProcess2.OpenWindow(false, node.id);
            }
            else if (action == 2)
            {
                showUserInfo(node.id);
            }
            else if (action == 3)
            {
                // Action 3 first checks CreateDiscussHelper and shows its hint when a discussion
                // may not be created.
                if (!CreateDiscussHelper.CanCreateDiscuss())
                {
                    ShowDialog(CreateDiscussHelper.NotCreateDiscussHint, "提示");
                    return;
                }

                var selectedUserIds = new List<string>();

                var preSelectedUserIds = new List<string>();
                var preSelectedGroupIds = new List<string>();
                // A user node preselects that user; any other node preselects its id as a group,
                // so its members are included.
                if (isUserNode)
                {
                    preSelectedUserIds.Add(node.id);
                }
                else
                {
                    //包含子成员
                    preSelectedGroupIds.Add(node.id);
                }

                var userListView = new UserSelectView() { DataContext = new UserSelectViewModel(UserSelectType.DiscussCreate, preSelectedUserIds, null, preSelectedGroupIds), ShowActivated = true };
                userListView.Show();
            }
            else if (action == 4)
            {
                // Action 4 opens the notice window with the node's id as the only member; if a
                // notice window is already open it is only activated.
                CreateSendNoticeWindow(new List<string> { node.id });

            }
        }

        private void window_activated(object sender, EventArgs e)
        {
            // Brings the main window to the foreground on every activation, using the handle
            // stored in OrganOk.
            SetForegroundWindow(_mainHandle);
        }

        /// <summary>
        /// 关闭主窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WMbtClose_Click(object sender, EventArgs e)
        {
            // None and TipShow both show the close tip dialog and then read the choice the dialog
            // stored in its Tag. CloseApp exits the process and Min hides the window to the tray.
            switch (AppInitProxy.Instance.CloseMainAction)  //关闭主窗口的动作【缩小到托盘、关闭app、弹出窗口、直接退出】20200402
            {
                case CloseMainAction.None:
                case CloseMainAction.TipShow:
                    //先弹出退出提示
                    Window closeWindow = _popWindowMangerProxy.CreateInstance(POPWindowType.CloseWindowTip, POPWindowType.CloseWindowTip.ToString());
                    closeWindow.Owner = _UI;
                    facde.RegistMediator(new CloseWindowTipMediator(closeWindow));
                    // ShowDialog blocks until the tip window closes, so Tag holds the user's
                    // choice when it is read on the next line.
                    closeWindow.ShowDialog();

                    string closeType = closeWindow.Tag.ToString();
                    // "Min" hides the window to the tray, "Close" releases the login mutex and
                    // closes the window, and any other Tag value leaves the window as it is.
                    if (closeType == "Min") //到托盘
                    {
                        _UI.Hide();
                        _UI.WindowState = WindowState.Minimized;
                    }
                    else if (closeType == "Close")   //直接关闭
                    {
                        new IsUserLogin().UnLogin(App.SystemMutex);
                        _UI.Close();
                        return;
                    }
                    break;

                case CloseMainAction.CloseApp:
                    // Full exit: it logs out, removes the notify-icon mediator (see the inline
                    // note), releases the login mutex, closes the window and ends the process with
                    // the current Environment.ExitCode.
                    XMPPServerProxy.Instance.LoginOut();
                    _facde.RemoveMediator("AppNotifyIconMediator"); //退出时，移除通知区Mediator，否则会报错
                    new IsUserLogin().UnLogin(App.SystemMutex);
                    _UI.Close();
                    System.Environment.Exit(Environment.ExitCode);
                    break;

                case CloseMainAction.Min:
                    _UI.Hide();
                    _UI.WindowState = WindowState.Minimized;
                    break;
            }
        }

        /// <summary>
        /// 窗口最小化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WMbtMin_Click(object sender, EventArgs e)
        {
            // The window is hidden as well as minimized, so the minimize button also leaves no
            // taskbar entry.
            _UI.Hide();
            _UI.WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// 设置群组的按钮状态
        /// </summary>
        private void InitalGroupListXButtonEnable()
        {
            // Initial tab state: the user-group button is the only one with IsDefault false.
            _UI.xbtUserGroup.IsDefault = false;
            _UI.xbtDisscusionGroup.IsDefault = true;
            _UI.xbtProjectGroup.IsDefault = true;
        }

        /// <summary>
        /// 用户组被选中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void ListUserGroupOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            // A double click on a user group sends "OpenGroupWindow", which RefreshUI routes to
            // CreateWindow with GroupTalkWin.
            DoubleOpenGroupWindow("OpenGroupWindow", args);
        }



        /// <summary>
        /// 发消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void sendmsg_group_menu_Click(object sender, EventArgs e)
        {
            // Uses the user group list's current selection and does nothing when nothing is
            // selected.
            var model = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
            if (model == null)
            {
                return;
            }

            // The group name is the window key used by CreateWindow.
            SendNotification("OpenGroupWindow", model.GroupName);

        }

        public void addUserGroup_Click(object sender, EventArgs e)
        {
            // Group creation is refused when the user is offline, and also when the right list is
            // null, empty or lacks the entry "1".
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == PlainObject.Enum.UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能创建群。");
                return;
            }
            var rights = AppInitProxy.Instance.RightList;
            if (rights == null || rights.Count < 1 || !rights.Contains("1")) //1 是无审批权限
            {
                PromptMsg("您没有群管理权限，建议与管理员联系。");
                return;
            }
            var userListView = new UserSelectView() { DataContext = new UserSelectViewModel(UserSelectType.GroupCreate), ShowActivated = true };
            userListView.Show();
        }

        private void DoubleOpenGroupWindow(String command, MouseButtonEventArgs args)
        {
            // Walks up from the clicked element to the nearest ListViewItem. Clicks that land
            // outside any item return without marking the event handled, so the list's own
            // handling still runs.
            var listViewItem = VisualUpwardSearch<ListViewItem>(args.OriginalSource as DependencyObject) as ListViewItem;
            if (listViewItem == null)
            {
                return;
            }
            // Marking the event handled stops the ListView's own selection handling, so the item
            // is selected by hand on the next line.
            args.Handled = true;
            listViewItem.IsSelected = true;
            // Only the second click of a double click (ClickCount 2) sends the notification, and
            // only when the item's DataContext is a GroupInfoModelBase.
            if (args.ClickCount == 2)
            {
                var model = listViewItem.DataContext as GroupInfoModelBase;
                if (model == null)
                {
                    return;
                }

                SendNotification(command, model.GroupName);
            }
        }

        /// <summary>
        /// 创建讨论组
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void addDiscussGroup_Click(object sender, EventArgs e)
        {
            // Same offline and CreateDiscussHelper checks as org-tree action 3, but here the user
            // selection starts empty.
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == PlainObject.Enum.UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能创建讨论组。");
                return;
            }

            if (!CreateDiscussHelper.CanCreateDiscuss())
            {
                ShowDialog(CreateDiscussHelper.NotCreateDiscussHint, "提示");
                return;
            }

            var userListView = new UserSelectView() { DataContext = new UserSelectViewModel(UserSelectType.DiscussCreate), ShowActivated = true };
            userListView.Show();
        }

        /// <summary>
        /// 打开选中项目组的对话窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void SendProiectMeg_Click(object sender, EventArgs e)
        {
            // Project-list counterpart of sendmsg_group_menu_Click: the selected project group's
            // name is sent as "ProjectGroupTalking".
            var model = _UI.listProjectGroup.SelectedItem as GroupInfoModelBase;
            if (model == null)
            {
                return;
            }

            SendNotification("ProjectGroupTalking", model.GroupName);
        }

        /// <summary>
        /// 修改讨论组主题
        /// </summary>
        /// <param name="groupName"></param>
        public void ModifyDiscussSubject(String groupName)
        {

            // Returns with a prompt when offline and silently when groupName is empty. The false
            // passed to the mediator marks a discussion subject change, while
            // modifyGroupDisplayName_menu_Click passes true for a group name.
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == PlainObject.Enum.UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能\u200B修改讨论组主题。");
                return;
            }

            if (String.IsNullOrEmpty(groupName))
            {
                return;
            }

            // Each call creates a new rename window through the proxy under the same type-name
            // key.
            var win = _popWindowMangerProxy.CreateInstance(POPWindowType.UpdateDiscussGroupSubject, POPWindowType.UpdateDiscussGroupSubject.ToString()) as UpdateDiscussGroupSubject;
            var _Mediator = new UpdateDiscussGroupSubjectMediator(win, groupName, false);
            _facde.RegistMediator(_Mediator);
            ShowWindow(win);
        }

        /// <summary>
        /// 显示右键菜单（修改群显示名称）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void modifyGroupDisplayName_menu_Click(object sender, EventArgs e)
        {

            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == PlainObject.Enum.UserState.Offline)
            {
                PromptMsg("您当前处于离线状态，不能\u200B修改群名称。");
                return;
            }

            // Uses the user group list's selection and does nothing when no group is selected.
            var model = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
            if (model == null)
            {
                return;
            }
            var groupName = model.GroupName;
            var win = _popWindowMangerProxy.CreateInstance(POPWindowType.UpdateDiscussGroupSubject, POPWindowType.UpdateDiscussGroupSubject.ToString()) as UpdateDiscussGroupSubject;
            var _Mediator = new UpdateDiscussGroupSubjectMediator(win, groupName, true);
            _facde.RegistMediator(_Mediator);
            ShowWindow(win);
        }

        /// <summary>
        /// 查看聊天记录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void showHistoryDiscussGroup_menu_Click(object sender, EventArgs e)
        {

            // The record args are built first and then replaced by null when no group is selected,
            // so the manager then opens without selecting any record.
            var model = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
            var target = new messagemanager.ShowMessageRecordArgs();
            target.ChatType = WelriLix.Common.ChatType.GroudMsg;
            target.Target = model;
            if (model == null)
            {
                target = null;
            }
            OpenMessageManager(target);
        }

        public bool ShowExitMutlcDiscussDialog(string text)
        {
            // Returns true only when the OK/Cancel dialog ends with OK.
            return ShowDialogResult(text, "提示") == MessageBoxResult.OK;
        }
        /// <summary>
        /// 离开讨论组
        /// </summary>
        /// <param name="info"></param>
        public void ExitDiscuss(GroupInfoModelBase info)
        {
            var text = String.Empty;
            // A null info only produces the "select a discussion" prompt.
            if (info == null)
            {
                text = String.Format("请选择您要退出的讨论组。");
                ShowDialog(text, "提示");
                return;
            }
            // NodeName is shown to the user, while the exit request itself uses GroupName.
            text = String.Format("您确定要退出讨论组: {0} 吗？", info.NodeName);
            if (ShowDialogResult(text, "提示") == MessageBoxResult.OK)
            {
                this.ExitDiscussGroup(info);
            }

        }
        /// <summary>
        /// 退出讨论组
        /// </summary>
        private void ExitDiscussGroup(GroupInfoModelBase info)
        {
            // Offline users get a prompt and no request is sent.
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == PlainObject.Enum.UserState.Offline)
            {
                var text = String.Format("离线状态不能退出讨论组。");
                ShowDialog(text, "提示");
                return;
            }
            exitDiscussName = info.NodeName;
            // The exit request runs asynchronously, and its result arrives in ExitGroupCallBack.
            XMPPServerProxy.Instance.GroupExit(info.GroupName, ExitGroupCallBack);
        }

        //退出讨论组结果
        public void ExitGroupCallBack(XmppIqReturnEventArgs arg)
        {
            // Only a non-OK status produces a message; a successful exit shows nothing here.
            if (arg.Status != PlainObject.Enum.IqReceiveStatus.OK)
            {
                var text = String.Format("退出讨论组{0}失败，请重新再试。", exitDiscussName);
                ShowDialog(text, "提示");
            }
        }
        /// <summary>
        /// 组织机构树的左键被点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tvOrganList_PreviewMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // Selects the tree item under the cursor before the tree handles the click, so
            // SelectedItem below refers to the clicked node.
            var treeViewItem = VisualUpwardSearch<TreeViewItem>(e.OriginalSource as DependencyObject) as TreeViewItem;
            if (treeViewItem == null)
            {
                return;
            }
            treeViewItem.IsSelected = true;

            var tree = sender as TreeView;

            var item = tree.SelectedItem as PropertyNodeItem;
            if (item != null)
            {
                // For user nodes, only a double click acts: another user's id opens a chat, and
                // the user's own id shows an existing "UserInfoForm" window if one exists. A group
                // node toggles its expansion on every press.
                if (item.isUserNode)
                {
                    if (e.ClickCount > 1)
                    {
                        e.Handled = true;
                        var currentUserId = UserProxy.Instance.CurrentUserNo;
                        if (item.id != currentUserId)
                        {
                            ChatProcess2.OpenWindow(false, item.id);
                        }
                        else  //点击的是自己
                        {
                            var win = _popWindowMangerProxy.GetWindow("UserInfoForm");
                            if (win != null)
                            {
                                win.Show();
                            }
                        }
                    }
                }
                else
                {
                    treeViewItem.IsExpanded = !treeViewItem.IsExpanded;
                }
            }

        }


        /// <summary>
        /// Returns the nearest ancestor whose runtime type is exactly T, or null when the root is
        /// reached. A subclass of T does not match, and the search includes the source itself.
        /// </summary>
        private static DependencyObject VisualUpwardSearch<T>(DependencyObject source) where T : DependencyObject
        {
            while (source != null &&
                source.GetType() != typeof(T))
                source = VisualTreeHelper.GetParent(source);
            return source;
        }

        /// <summary>
        /// 点击历史记录列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void HistoryListOnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs args)
        {
            // The search calls VisualTreeHelper.GetParent, which throws for elements that are not
            // visuals. Here any exception from the search or from opening the window is written to
            // the log.
            try
            {
                var listViewItem =
                    VisualUpwardSearch<ListViewItem>(args.OriginalSource as DependencyObject) as ListViewItem;
                if (listViewItem == null)
                {
                    return;
                }

                // Marked handled for every press on an item, so the list's own selection handling
                // does not run for these clicks.
                args.Handled = true;
                if (args.ClickCount == 2)  //当且仅当是 双击时 如果初始对象为ListViewItem则传出对象
                {
                    var iteminfo = listViewItem.DataContext as ChatHistoryListInfo;
                    OpenHistoryPanel(iteminfo);
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetType(), "【历史会话列表】异常！行1609###，异常信息：" + ex);
            }
        }

        private void OpenHistoryPanel(ChatHistoryListInfo iteminfo)
        {
            // A null entry or a DataContext that is not ChatHistoryListInfo returns without
            // opening anything.
            if (iteminfo == null) return;
            try
            {
                String target = iteminfo.targetId;
                // The entry's type decides the chat kind: groupchat opens a group window and every
                // other type opens a one-to-one chat.
                ChatProcess2.OpenWindow(iteminfo.Type == MessageType.groupchat, target);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetType(), $"通过历史会话打开窗口失败：targetId:{iteminfo.targetId} ex:{ex}");
            }
        }

        private void skinButton_Click(object sender, EventArgs e)
        {
            // Each click creates the skin window through the proxy and registers a new
            // ChangeSkinMediator for it.
            Window win = _popWindowMangerProxy.CreateInstance(POPWindowType.SkinForm, POPWindowType.SkinForm.ToString());
            facde.RegistMediator(new ChangeSkinMediator(POPWindowType.SkinForm.ToString(), win));
            win.Show();

        }
        /// <summary>
        /// 发送通知
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void btnSendNotice_Click(object sender, EventArgs e)
        {
            // A real click (non-null e) opens an empty notice window. A call with null e sends to
            // the selected group, taken from whichever of the user and project lists is visible.
            if (e != null)
            {
                this.CreateSendNoticeWindow(null);
            }
            else
            {
                GroupInfoModelBase mode;
                if (_UI.listUserGroup.Visibility == Visibility.Visible)
                {
                    mode = _UI.listUserGroup.SelectedItem as GroupInfoModelBase;
                }
                else
                {
                    mode = _UI.listProjectGroup.SelectedItem as GroupInfoModelBase;
                }
                this.CreateSendNoticeWindow(mode.GetUserIds().ToList());
            }
            _UI.pupSysMenu.IsOpen = false;
        }

        /// <summary>
        /// Single notice window. Its Closed handler resets this to null; while it is open,
        /// CreateSendNoticeWindow only activates it and ignores the members passed in.
        /// </summary>
        NoticeSendView winSendNotice = null;
        /// <summary>
        ///  创建发送通知窗体
        /// </summary>
        /// <param name="members"></param>
        public void CreateSendNoticeWindow(List<string> members)
        {
            if (winSendNotice == null)
            {
                winSendNotice = new NoticeSendView(members);
                winSendNotice.Closed += (sender, args) =>
                {
                    winSendNotice = null;
                };
                winSendNotice.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                winSendNotice.Show();
            }
            else
            {
                winSendNotice.Activate();
            }
        }


        /// <summary>
        /// 刷新自己的信息
        /// </summary>
        /// <param name="info"></param>
        protected void refreshMyInfo(Object info)
        {
            // Only a User whose number equals the current user's number updates the name and
            // signature; other bodies are ignored.
            User user = info as User;
            if (user == null)
            {
                return;
            }
            if (user.UserNo == UserProxy.Instance.CurrentUserNo)
            {
                _UI.tb_Username.Text = user.UserName;
                WelriLix.mediators.main.PersonSignatureLogic.Instance.SetSignature(user.Sigature);
            }
        }


        /// <summary>
        /// 显示用户信息
        /// </summary>
        /// <param name="uid"></param>
        private void showUserInfo(String uid)
        {
            // The window key combines the type name and the user id, so each user gets a separate
            // info window.
            var winId = POPWindowType.UserInfoForm.ToString() + uid;
            UserInfoForm userInfoForm = _popWindowMangerProxy.CreateInstance(POPWindowType.UserInfoForm, winId) as UserInfoForm;
            this._facde.RegistMediator(new UserInfoMediator(winId, userInfoForm, uid, UserProxy.Instance.CurrentUserNo));
            userInfoForm.Show();
        }
        /// <summary>
        /// 创建接收通知窗口
        /// </summary>
        /// <param name="obj"></param>
        private void CreateRecevieNoticeWindow(Object obj)
        {
            PlainObject.Sqlite.IChatMessageModel model = null;
            // Accepts either a notice model or a target id. For an id, it reads that target's
            // cached messages, takes the first one and sends a headline receipt. If neither gives
            // a model, no window opens.
            if (obj is PlainObject.Sqlite.noticeMessageModel)
            {
                model = obj as PlainObject.Sqlite.noticeMessageModel;
            }
            else
            {
                var target = obj.ToString();
                var models = WelriLix.proxys.MessageCatcheProxy.Instance.ReadMessage(target);
                if (models != null && models.Count > 0)
                {
                    model = models[0];
                    //处理完后发回回执
                    WelriLix.proxys.XMPPServerProxy.Instance.SendReceiptMessage(target, MessageType.headline);
                }
            }

            if (model == null) { return; }

            NoticeReceiveView receivenoticeView = new NoticeReceiveView();
            // The view model loads the notice before it is set as DataContext, and a new centered
            // window is shown for each notice.
            NoticeReceiveViewModel receiveModel = new NoticeReceiveViewModel();
            receiveModel.LoadNoticeMessage(model);
            receivenoticeView.DataContext = receiveModel;
            receivenoticeView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            receivenoticeView.Show();
        }

        /// <summary>
        /// 接收到消息后根据类型创建对话窗口
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="type"></param>
        private void CreateWindow(String targetId, POPWindowType type)
        {
            // Checks the target before opening: a TalkWin needs a known user, and a group or
            // discussion window needs a group model. ProjectGroupTalkWin is not checked.
            switch (type)
            {
                case POPWindowType.TalkWin:
                    if (UserProxy.Instance.GetUserBy(targetId) == null)
                    {
                        return;
                    }

                    break;
                case POPWindowType.DicussGroupTalkwin:
                case POPWindowType.GroupTalkWin:
                    if (GroupFactory.GetGroupModel(targetId) == null)
                    {
                        return;
                    }

                    break;
            }
            IMediator _Mediator = null;

            // The proxy may still hold a window that has already closed. If the window is no
            // longer in Application.Current.Windows, its entry is disposed and a new window is
            // created.
            var subwin = _popWindowMangerProxy.GetWindow(targetId);
            //若之前的窗口已关闭，这里_popWindowMangerProxy中自动释放
            if (subwin != null
                ? !Application.Current.Windows.Cast<Window>().Any(window => subwin == window)
                : false)
            {
                _popWindowMangerProxy.Dispose(targetId);
                subwin = null;
            }
            if (subwin == null)
            {
                // Each supported type gets its window and mediator, with targetId used as both the
                // window key and the mediator's two id arguments. Any other type returns without
                // opening a window.
                switch (type)
                {
                    case POPWindowType.TalkWin:
                        subwin = _popWindowMangerProxy.CreateInstance(type, targetId);
                        _Mediator = new WinTalkingMediator(subwin as Win_Talking, targetId, targetId);
                        break;
                    case POPWindowType.ProjectGroupTalkWin:
                        subwin = _popWindowMangerProxy.CreateInstance(type, targetId);
                        _Mediator = new UserGroupTalkingMediator(subwin as ProjectGroupTalking, targetId, targetId);
                        break;
                    case POPWindowType.GroupTalkWin:
                        subwin = _popWindowMangerProxy.CreateInstance(type, targetId);
                        _Mediator = new UserGroupTalkingMediator(subwin as UserGroupTalking, targetId, targetId);
                        break;
                    case POPWindowType.DicussGroupTalkwin:
                        subwin = _popWindowMangerProxy.CreateInstance(type, targetId);
                        _Mediator = new DicussGroupTalkMediator(subwin as DiscussionGroupTalking, targetId, targetId);
                        break;
                    default:
                        return;
                }
                // The mediator is registered before the window is shown. SetActiveWindow and
                // SetForegroundWindow run after Show, using the HWND from WindowInteropHelper.
                _facde.RegistMediator(_Mediator);
                subwin.ShowActivated = true;
                subwin.Activate();
                subwin.Show();
                WindowInteropHelper h = new WindowInteropHelper(subwin);
                IntPtr hd = h.Handle;
                SetActiveWindow(hd);
                SetForegroundWindow(hd);
            }
            else
            {
                //如果在先前的窗口的话，再转向前台
                if (subwin.WindowState == WindowState.Minimized)
                {
                    // A minimized existing window is restored before it is activated and brought
                    // to the foreground.
                    subwin.WindowState = WindowState.Normal;
                }

                subwin.Activate();
                WindowInteropHelper h = new WindowInteropHelper(subwin);
                var hd = h.Handle;
                SetActiveWindow(hd);
                SetForegroundWindow(hd);
                _Mediator = _facde.GetMediator(targetId);
            }
        }

        #region 消息盒子的消息读通知
        /// <summary>
        /// 消息阅读触发
        /// </summary>
        /// <param name="model"></param>
        private void MessagRecivedBoxMediatorOnReadMessageEvent(PlainObject.Sqlite.IChatMessageModel model)
        {
            // Routes by model type: a chatMessageModel opens a one-to-one chat, a
            // noticeMessageModel goes through the "OpenReceiveNoticeWindow" notification, and any
            // other model opens a group chat for its TargetId.
            if (model == null)
            {
                return;
            }

            if (model is PlainObject.Sqlite.chatMessageModel)
            {
                ChatProcess2.OpenWindow(false, model.TargetId);
                return;
            }

            if (model is PlainObject.Sqlite.noticeMessageModel)
            {
                SendNotification("OpenReceiveNoticeWindow", model.TargetId);
                return;
            }

            var target = model.TargetId;
            ChatProcess2.OpenWindow(true, target);
        }
        #endregion

        /// <summary>
        /// 显示提示信息
        /// </summary>
        /// <param name="text"></param>
        private void ShowMessage(string text)
        {
            // Wraps the plain text in a parameter object; the caption and button text are left
            // unset.
            ShowMessage(new PlainObject.Common.ShowMessageResultParam() { Text = text });
        }

        private void ShowMessage(PlainObject.Common.ShowMessageResultParam param)
        {
            Window window = null;
            // The first active window becomes the dialog owner; if no window is active, null is
            // passed. The result is stored in param so that the sender can read it after the
            // messenger call returns.
            foreach (Window win in Application.Current.Windows)
            {
                if (win.IsActive)
                {
                    window = win;
                    break;
                }
            }
            param.Result = WelriLix.mvc.Common.Dialog.DialogHelper.ShowDialog(window, param.Text, param.Caption, param.OkButtonStr);
        }

        private void ShowMessageResult(PlainObject.Common.ShowMessageResultParam param)
        {
            Window window = null;
            foreach (Window win in Application.Current.Windows)
            {
                if (win.IsActive)
                {
                    window = win;
                    break;
                }
            }
            // Same owner search as ShowMessage, but shows an OK/Cancel dialog with both button
            // labels taken from param.
            param.Result = WelriLix.mvc.Common.Dialog.DialogHelper.ShowDialogResult(window, param.Text, param.Caption, param.OkButtonStr, param.CancelButtonStr);
        }

        /// <summary>
        /// 退出讨论组提示框
        /// </summary>
        /// <param name="param"></param>
        private void ExitDiscussHint(ExitDiscussHintParam param)
        {
            // The view is fetched or created first. A close request closes it and clears the
            // field; any other message updates its total and current counts.
            var view = CreateExitDiscussView();
            if (param.IsClose)
            {
                view.Close();
                this.exitDiscussView = null;
            }
            else
            {
                view.TotalCount = param.Count;
                view.CurrentCount = param.CurrentCount;
            }
        }

        private ExitDiscussHintViewModel CreateExitDiscussView()
        {
            // Created on first use, centered on the main window, which is its owner, and shown
            // once; later calls return the existing view model.
            if (this.exitDiscussView == null)
            {
                exitDiscussView = new ExitDiscussHintView();
                exitDiscussView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                exitDiscussView.Owner = getUI();
                exitDiscussView.DataContext = new ExitDiscussHintViewModel();
                ShowWindow(exitDiscussView);

            }
            return exitDiscussView.DataContext as ExitDiscussHintViewModel;
        }



        private void SetPiwiker()
        {
            // Runs on a background task so that the PiwikHelper.Load call does not block the
            // caller; any exception is written to the log.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    var url = V8Service.Instance.ThirdUrl;
                    var code = XMPPServerProxy.Instance.CompanyCodeInfo.Code;
                    var userName = UserProxy.Instance.CurrentUser.UserName;
                    var versionNo = UpdateHelper.ProductCode;
                    PiwikHelper.Load(url, code, userName, versionNo);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("设置统计出错", ex);
                }

            });
        }

        private void OpenWorkAssistView(string obj)
        {
            // Created once with its view model, and Show and Activate bring it forward on every
            // request; the Closed handler clears the field.
            if (this._workAssistView == null)
            {
                _workAssistView = new WorkAssistView();
                _workAssistView.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                _workAssistView.Closed += (sender, args) =>
                {
                    _workAssistView = null;
                };
                _workAssistView.DataContext = new WorkAssistViewModel();
            }
            _workAssistView.Activate();
            _workAssistView.Show();
        }

        public void Dispose()
        {
            // Removes every messenger registration made for this instance, including the four from
            // the constructor.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Unregister(this);
        }
    }
}
