/*
 * Wraps one XmppClient connection: logs a user in, relays login and connection events, and exposes
 * the server requests the application needs. Login builds a new client through InitXmpp, which
 * first detaches and logs out the previous client. It then points the client at the server using
 * local settings and CompanyCodeInfo, and signs in with the given or saved credentials. Each
 * request method sends an IQ, receives its id, and stores the caller's callback under that id in
 * dicIqReture; XmppClientOnXmppIqReturn finds the callback when the reply arrives. Incoming
 * messages are queued, presence updates change group roles or contact status, and
 * StartCheckConnect runs a background loop that logs in again after certain offline states.
 * InitUser and Init (or SetCompanyCodeInfo) must run before Login, and facde must be set before
 * login results or notices arrive.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AgsXmpp.protocol.extensions.revoke;
using agsXMPP;
using agsXMPP.protocol.Base;
using agsXMPP.protocol.client;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.FileTransfer;
using WelriLix.Common.Http;
using WelriLix.Common.Login;
using WelriLix.Common.Receive;
using WelriLix.Common.Receive.msginfo;
using WelriLix.Common.Request;
using WelriLix.core;
using WelriLix.DataAccess.XMPP;
using WelriLix.facd;
using WelriLix.mediators;
using WelriLix.mvc.Common.Dialog;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.XMPP;
using WelriLix.PlainObject.XMPP.Json.Group;
using Message = agsXMPP.protocol.client.Message;
using STATE =agsXMPP.XmppConnectionState;

namespace WelriLix.proxys
{
    /// <summary>
    ///     Xmpp服务端Ip代理层
    /// </summary>
    public partial class XMPPServerProxy : IProxy
    {
        #region 系统通知

        /// <summary>
        /// Notification name sent through facde, with a null payload, when the server reports
        /// XmppOtherServerLogin.
        /// </summary>
        public const string LOGIN_STATUS = "_loginStatus";

        public const string ADD_USER_STATUS = "_addUserStatus";

        /// <summary>
        /// Sent on ConnectServerError only while IsAutoConnect is false, so failures of automatic
        /// reconnect attempts raise no notification.
        /// </summary>
        public const string SOCKET_ERROR = "_socketError";

        /// <summary>
        /// Sent with e.param on AuthError, and likewise only while IsAutoConnect is false.
        /// </summary>
        public const string AUTH_ERROR = "_authError";

        #endregion

        /// <summary>
        /// Message ids looked up by CanPeekMsgId; Contains on a ConcurrentBag scans every item.
        /// </summary>
        private readonly ConcurrentBag<string> conSendMessageIds = new ConcurrentBag<string>();

        /// <summary>
        ///     已登陆的用户信息
        /// </summary>
        private UserData _data;

        /// <summary>
        /// 自动重连时使用的登陆重复使用线程
        /// </summary>
        public bool IsStartLogin = true;

        private List<OnLineReceiveParam> _onLineReceiveLst = new List<OnLineReceiveParam>();

        /// <summary>
        /// Replaced by every InitXmpp call and null before the first one, so IsConnected,
        /// IsReadMessage and all request methods need a login to have started.
        /// </summary>
        private XmppClient xmppClient;
        /// <summary>
        /// IsAutoConnect starts false, so failures of the first manual login raise their
        /// notifications.
        /// </summary>
        public XMPPServerProxy()
        {
            CreateReceiveMessageThread();
            IsAutoConnect = false;
            RegistMessenger();
        }

        /// <summary>
        /// When at least one handler is attached, every connection state goes to it and the
        /// Disconnected fallback in XmppClientOnReceiveConnectChanged is skipped.
        /// </summary>
        public event ReceiveConnectChangedHandel ReceiveConnectChanged;

        public delegate void ReceiveConnectChangedHandel(STATE state);

        /// <summary>
        /// The reference changes on each login, so a client read before a later Login belongs to a
        /// detached connection.
        /// </summary>
        public XmppClient XmppClient
        {
            get { return xmppClient; }
        }
        /// <summary>
        ///     当前用户状态
        /// </summary>
        private UserState userState;

        /// <summary>
        /// StartCheckConnect passes this state to StatusChanged when it reconnects after
        /// OffLineStatus.None.
        /// </summary>
        public UserState LastOnlineUserState;

        /// <summary>
        /// In this class the backing field is set only by StatusChanged, when it must log in
        /// because the client is not connected.
        /// </summary>
        public UserState UserState
        {
            get { return userState; }
        }

        private static XMPPServerProxy instance;

        /// <summary>
        /// Creates the single proxy on first access, which is when the constructor's receive thread
        /// and messenger setup run.
        /// </summary>
        public static XMPPServerProxy Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new XMPPServerProxy();
                }

                return instance;
            }
        }

        #region Implementation of IProxy

        /// <summary>
        ///     代理层名
        /// </summary>
        public string Key
        {
            get { return "XMPPServerProxy"; }
        }
        /// <summary>
        /// 企业码配置
        /// </summary>
        public CompanyCodeInfo CompanyCodeInfo { get; set; }

        /// <summary>
        ///     当前存储数据
        /// </summary>
        public object Data
        {
            // Same object as GetLoginUser; it is null until InitUser runs.
            get { return _data; }
        }

        public UserData GetLoginUser()
        {
            return _data;
        }

        public IFacde facde { get; set; }

        /// <summary>
        /// Init and SetCompanyCodeInfo only store the value. SetIpaddress reads LoginIp, LoginPort
        /// and CompanyCode from it, so one of them must run before Login.
        /// </summary>
        public void Init(CompanyCodeInfo companyCodeInfo)
        {
            CompanyCodeInfo = companyCodeInfo;
        }

        #endregion

        /// <summary>
        /// Always tears down the previous client before building a new one. Because the callback
        /// dictionary is also recreated, callbacks registered for requests on the earlier
        /// connection can no longer be reached by replies.
        /// </summary>
        public void InitXmpp()
        {
            DisposeXmpp();
            dicIqReture = new ConcurrentDictionary<string, System.Action<agsXMPPNet.EventArg.XmppIqReturnEventArgs>>();
            xmppClient = new XmppClient();
            // 3 * 60 * 1000 = 180000 ms, so IQ requests and message sends time out after three
            // minutes.
            xmppClient.TimeoutSendIq = 3 * 60 * 1000;
            xmppClient.TimeoutSendMessage = 3 * 60 * 1000;
            // These handlers must stay in step with the ones removed in DisposeXmpp; a handler
            // added here and not removed there would stay attached to a discarded client.
            xmppClient.UserLoginResult += XmppClientOnUserLoginResult;
            xmppClient.ReceiveConnectChanged += XmppClientOnReceiveConnectChanged;
            xmppClient.XmppIqReturn += XmppClientOnXmppIqReturn;
            AttachMessageReceipt();
            xmppClient.MessageReceived += XmppClientOnMessageReceived;
            xmppClient.PresenceReceived += XmppClientOnPresenceReceived;
            xmppClient.NoticeReceived += XmppClientOnNoticeReceived;
        }

        public void SetCompanyCodeInfo(CompanyCodeInfo codeInfo)
        {
            CompanyCodeInfo = codeInfo;
        }

        /// <summary>
        /// 解除相关Xmpp绑定
        /// </summary>
        private void DisposeXmpp()
        {
            // Handlers are removed before LoginOut, so events the client raises while it logs out
            // do not reach this proxy.
            if (xmppClient != null)
            {
                xmppClient.UserLoginResult -= XmppClientOnUserLoginResult;
                xmppClient.ReceiveConnectChanged -= XmppClientOnReceiveConnectChanged;
                xmppClient.XmppIqReturn -= XmppClientOnXmppIqReturn;
                DetachMessageReceipt();
                xmppClient.MessageReceived -= XmppClientOnMessageReceived;
                xmppClient.PresenceReceived -= XmppClientOnPresenceReceived;
                xmppClient.NoticeReceived -= XmppClientOnNoticeReceived;
                xmppClient.LoginOut();
            }
        }

        /// <summary>
        /// Xmpp连接状态发生变化
        /// </summary>
        /// <param name="state"></param>
        private void XmppClientOnReceiveConnectChanged(STATE state)
        {

            // The fallback runs only with no subscriber: a Disconnected state becomes a
            // ConnectServerError login event on the same Messenger token that
            // XmppClientOnUserLoginResult uses.
            if (ReceiveConnectChanged != null)
            {
                ReceiveConnectChanged(state);
            }
            else if (state == STATE.Disconnected)
            {
                agsXMPPNet.EventArg.UserLoginEventArgs loginEventArgs = new agsXMPPNet.EventArg.UserLoginEventArgs
                {
                    Status = WelriLix.PlainObject.Enum.UserLoginStatus.ConnectServerError
                };
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(loginEventArgs, MessengerTokenEnum.LoginStatus);
            }
        }

        /// <summary>
        /// 自动重连
        /// </summary>
        public bool IsAutoConnect { get; set; }

        /// <summary>
        /// 登陆成功返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XmppClientOnUserLoginResult(object sender, UserLoginEventArgs e)
        {
            // Each case sets OffLineStatus, which the StartCheckConnect loop reads. None lets the
            // loop log in again, Connecting makes it wait, and OtherAddressLogin stops retries.
            // For example, LoginOtherPlace logs out and sets OtherAddressLogin, so the loop only
            // resets its counter. Statuses without a case change nothing here.
            switch (e.Status)
            {
                case WelriLix.PlainObject.Enum.UserLoginStatus.AuthError:
                    // LoginOut detaches this proxy from the client, so no further events from that
                    // connection are handled.
                    LoginOut();
                    OffLineStatus = OffLineStatus.None;
                    if (!IsAutoConnect)
                    {
                        facde.SendNotification(AUTH_ERROR, e.param);
                    }
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.XmppOtherServerLogin:
                    LoginOut();
                    OffLineStatus = OffLineStatus.None;
                    // Unlike the auth and socket cases, this notification is sent even while
                    // automatic reconnect is active.
                    facde.SendNotification(LOGIN_STATUS, null);
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.ConnectServerError:
                    OffLineStatus = OffLineStatus.None;
                    LoginOut();
                    if (!IsAutoConnect)
                    {
                        facde.SendNotification(SOCKET_ERROR, null);
                    }
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.LoginOtherPlace:
                    LoginOut();
                    OffLineStatus = OffLineStatus.OtherAddressLogin;
                    // The notification name is a literal here, not one of the constants above.
                    facde.SendNotification("_otherAddressLogin", null);
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.ServerClose:
                    // ServerClose does not log out; the client is kept, and Connecting makes the
                    // reconnect loop only log and wait.
                    OffLineStatus = OffLineStatus.Connecting;
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.ReSeizeMsg1:
                    // Logs out without any facde notification; only the Messenger event below
                    // reports it.
                    LoginOut();
                    OffLineStatus = OffLineStatus.None;
                    break;
            }
            // Runs for every status, including those the switch does not handle, so Messenger
            // listeners see every login result.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(e, MessengerTokenEnum.LoginStatus);
        }


        public bool IsConnected()
        {
            // Needs InitXmpp to have run; with no client the call throws.
            return xmppClient.IsConnected();
        }

        /// <summary>
        /// Sends presence and records it locally without checking the connection, so it lacks
        /// StatusChanged's login and logout branches.
        /// </summary>
        public void ChangeStatusOnly(UserState state)
        {
            xmppClient.ChangeStatus(state);
            UserStatusProxy.Instance.SetCurUserStatus(state);
        }

        /// <summary>
        /// 用户自己更改状态
        /// </summary>
        /// <param name="state"></param>
        public void StatusChanged(UserState state)
        {
            // With no current status the method returns before anything is sent or logged.
            State us = UserStatusProxy.Instance.CurrentUserStatus();
            if (us == null)
            {
                return;
            }
            // The message is built before the change, so it records the previous state.
            string sLog = string.Format("用户本人更改状态,原状态{0}，新状态{1}", us.UserState, state);
            // Any state other than UserState.Offline changes presence when connected. Otherwise it
            // stores the state and logs in again with the saved credentials. UserState.Offline logs out.
            // Nothing happens when there is no current status.
            if (state != UserState.Offline)
            {
                if (IsConnected())
                {
                    xmppClient.ChangeStatus(state);
                    UserStatusProxy.Instance.SetCurUserStatus(state);
                }
                else
                {
                    // The wanted state is kept in userState before logging in again with the
                    // credentials saved by InitUser.
                    userState = state;
                    Login();
                }
            }
            else
            {
                LoginOut();
                UserStatusProxy.Instance.SetCurUserStatus(state);
            }
            LogHelper.WriteLog(GetType(), sLog);
        }

        /// <summary>
        /// Uses the credentials saved by InitUser; if InitUser never ran, _data is null and this
        /// throws.
        /// </summary>
        public void Login()
        {
            Login(_data.UserName, _data.PassWord);
        }

        public void Login(string userName, string password)
        {
            // The password is masked in the log line.
            var str = string.Format("#331#用户开始连接：用户名：{0} 密码：???", userName);
            LogHelper.WriteLog(GetType(), str);
            // InitXmpp must come before SetIpaddress, which returns without setting an address
            // when no client exists.
            InitXmpp();
            SetIpaddress();
            xmppClient.Login(userName, password, false);
        }

        public void LoginOut()
        {
            // Handlers are detached before logout, so events caused by this logout do not reach
            // this proxy. The local status becomes UserState.Offline whatever the connection state.
            DisposeXmpp();
            // The client reference is kept after logout, so IsConnected and request methods still
            // reach the logged-out client.
            if (xmppClient != null)
            {
                xmppClient.LoginOut();
            }
            if (UserStatusProxy.Instance != null)
            {
                UserStatusProxy.Instance.SetCurUserStatus(UserState.Offline);
            }
        }

        /// <summary>
        /// Needs facde with a registered LocalSettingProxy. UserJID is UserName + "@" + ServerDNS;
        /// for example, user "u1" with ServerDNS "host" gives "u1@host". The user and server values
        /// are also copied into the static MyXmppObject fields.
        /// </summary>
        public void InitUser(UserData userData)
        {
            _data = userData;
            ILocalSetting localSetting = facde.GetProxy("LocalSettingProxy") as ILocalSetting;
            _data.UserJID = _data.UserName + "@" + localSetting.ServerDNS;

            MyXmppObject.RegisterUser = _data;
            MyXmppObject.ServiceJID = localSetting.ServerJID;
            MyXmppObject.ServerDNS = localSetting.ServerDNS;
        }


        /// <summary>
        /// Settings come from LocalSettingProxy.GetInstance, not from facde. "Msg_PC" is passed to
        /// SetAddress here, and XmppClientOnMessageReceived filters group messages whose ids start
        /// with the same text.
        /// </summary>
        public void SetIpaddress()
        {
            if (xmppClient == null)
            {
                return;
            }
            ILocalSetting localSetting = LocalSettingProxy.GetInstance();
            xmppClient.SetAddress(localSetting.ServerDNS, localSetting.ServerJID, "Msg_PC", CompanyCodeInfo.LoginIp,
                CompanyCodeInfo.LoginPort, CompanyCodeInfo.CompanyCode);
        }

        /// <summary>
        /// Inverts the client's pause flag. While it is false, OrgUpdate notices are ignored in
        /// XmppClientOnNoticeReceived.
        /// </summary>
        public bool IsReadMessage
        {
            get { return !xmppClient.IsPauseReadMessage; }
            set { xmppClient.IsPauseReadMessage = !value; }
        }

        #region Xmpp处理返回

        /// <summary>
        /// Maps an IQ id to the callback for its reply. ActionId fills it, XmppClientOnXmppIqReturn
        /// reads it, and InitXmpp replaces it on every login.
        /// </summary>
        private ConcurrentDictionary<string, Action<XmppIqReturnEventArgs>> dicIqReture;
            //基于Iqid 的请求 消息返回回调登记

        /// <summary>
        /// iq返回处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XmppClientOnXmppIqReturn(object sender, WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs e)
        {
            Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> ac;

            // Replies whose id has no callback are ignored, including replies to requests sent
            // with a null action. IqMessageHandel's updates therefore run only when the caller
            // supplied a callback.
            if (!dicIqReture.TryGetValue(e.IqId, out ac))
            {
                return;
            }
            if (ac != null)
            {
                // IqMessageHandel runs on a pool thread while the callback runs on the event
                // thread, so neither waits for the other and their order is not fixed.
                Task.Factory.StartNew(m => IqMessageHandel(m as XmppIqReturnEventArgs), e);
                ac(e);
            }
        }

        /// <summary>
        /// Acts only on successful replies. For a password change it stores SrcUserState as the new
        /// password; for a signature change it writes the signature through UserProxy.
        /// </summary>
        private void IqMessageHandel(XmppIqReturnEventArgs arg)
        {
            if (arg.Status != IqReceiveStatus.Success)
            {
                return;
            }
            switch (arg.IqType)
            {
                case IqReqReturnType.UpdateUserPassword:
                    MyXmppObject.RegisterUser.PassWord = arg.SrcUserState.ToString();
                    break;
                case IqReqReturnType.UpdateUserSignature:
                    UserProxy.Instance.UpdateSigatureDb(arg.SrcUserState.ToString());
                    break;
            }
        }

        #endregion

        #region 用户，组操作

        /// <summary>
        /// 用户信息获取
        /// </summary>
        /// <param name="action"></param>
        /// <param name="lstUserNo"></param>
        /// <param name="isuserno"></param>
        public void GetUserInfo(Action<XmppIqReturnEventArgs> action, string[] lstUserNo, bool isuserno = true)
        {
            // Every request method below follows this pattern: the client sends the IQ and returns
            // its id, and ActionId registers the callback under that id.
            string id = xmppClient.GetUserInfo(lstUserNo, isuserno);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取用户状态信息
        /// </summary>
        /// <param name="action"></param>
        /// <param name="lstUserNo"></param>
        public void GetUserStatus(Action<XmppIqReturnEventArgs> action, params string[] lstUserNo)
        {
            string id = xmppClient.GetUserStatus(lstUserNo);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取讨论组成员
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="action"></param>
        public void GetGroupInfo(string groupName, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetGroupDiscussInfo(groupName);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取离线消息
        /// </summary>
        /// <param name="action"></param>
        public void GetOffLineMessage(Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetOffLineMessage(100);
            ActionId(id, action);
        }

        /// <summary>
        /// 群聊添加成员
        /// </summary>
        /// <param name="groupName"> 群聊房间名</param>
        /// <param name="lstUser">要添加的成员</param>
        /// <param name="action"></param>
        public void AddGroupMember(string groupName, List<string> lstUser, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GoupAddUser(groupName, lstUser);
            ActionId(id, action);
        }

        /// <summary>
        /// 创建讨论组
        /// </summary>
        /// <param name="model"> 讨论组信息</param>
        /// <param name="type">讨论组类型</param>
        /// <param name="action"></param>
        public void CreateGroup(JsonCreateGroup model, GroupDbType type, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.CreateGroup(model, type);
            ActionId(id, action);
        }

        /// <summary>
        /// 群成员踢出
        /// </summary>
        /// <param name="groupName"> 讨论组名称</param>
        /// <param name="lstUser"> 踢出的成员</param>
        /// <param name="action"></param>
        public void GroupKickOutUser(string groupName, List<string> lstUser, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GroupKickOutUser(groupName, lstUser);
            ActionId(id, action);
        }

        /// <summary>
        /// 解散群聊或者讨论组
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="action"></param>
        public void GroupDismiss(string groupName, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GroupDismiss(groupName);
            ActionId(id, action);
        }

        public void SetAdmin(bool isAdmin, string groupName, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action, string userNo, string userName, string ownerName)
        {
            string id = xmppClient.SetAdmin(isAdmin, groupName, userNo, userName, ownerName);
            ActionId(id, action);
        }


        public void OverGroupAdmin(string groupName, string userNo, string userName, string overUserNo, string overUserName, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.OverGroupAdmin(groupName, userNo, userName, overUserNo, overUserName);
            ActionId(id, action);
        }

        public void OverGroupCreater(string groupName, string userNo, string userName, string overUserNo, string overUserName, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.OverGroupCreater(groupName, userNo, userName, overUserNo, overUserName);
            ActionId(id, action);
        }

        /// <summary>
        /// 退出群聊房间
        /// </summary>
        /// <param name="groupName">房间名</param>
        /// <param name="action"></param>
        public void GroupExit(string groupName, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            var id = xmppClient.ExitGroup(groupName);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取群文件列表
        /// </summary>
        /// <param name="groupName"></param>
        /// <param name="action"></param>
        public void GetGroupShareFileList(string groupName, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetGroupShareFileList(groupName);
            ActionId(id, action);
        }

        public void DeleteGroupShareFile(string fileId, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.DeleteGroupShareFile(fileId);
            ActionId(id, action);
        }

        /// <summary>
        /// 初始数据
        /// </summary>
        /// <param name="action"></param>
        public void GetUserInitialData(Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetUserInitialData();
            ActionId(id, action);
        }

        public void GetOrganInfo(string serverTime, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetOrganInfo(serverTime);
            ActionId(id, action);
        }

        /// <summary>
        /// 讨论组信息
        /// </summary>
        /// <param name="action"></param>
        public void GetDiscussInfo(Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetDisscussGroupInfo();
            ActionId(id, action);
        }


        /// <summary>
        /// 群聊信息
        /// </summary>
        /// <param name="action"></param>
        public void GetGroupInfo(Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetGroupInfo();
            ActionId(id, action);
        }

        /// <summary>
        /// 讨论组信息
        /// </summary>
        /// <param name="action"></param>
        public void GetProjectGroupInfo(Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetProjectGroupInfo();
            ActionId(id, action);
        }

        public void UpdateGroupSubject(string groupName, string subject, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.UpdateGroupSubject(groupName, subject);
            ActionId(id, action);
        }

        #endregion

        #region 个人设置.

        /// <summary>
        /// 更改密码
        /// </summary>
        /// <param name="password"></param>
        /// <param name="action"></param>
        public void UpdateUserPassword(string password, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.UpdateUserPassword(password);
            ActionId(id, action);
        }

        /// <summary>
        /// 更改签名
        /// </summary>
        /// <param name="sigature"></param>
        /// <param name="action"></param>
        public void UpdateUserSigature(string userNo, string sigature, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.UpdateUserSigature(sigature);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取用户关系
        /// </summary>
        /// <param name="usernos">用户编号</param>
        /// <param name="action"></param>
        public void GetUserRelation(string[] usernos, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetUserRelation(usernos);
            ActionId(id, action);
        }

        #endregion

        #region 聊天记录

        /// <summary>
        /// 获取聊天记录
        /// </summary>
        /// <param name="id">目标ID</param>
        /// <param name="chatType">系统的聊天类型</param>
        /// <param name="action"></param>
        public void GetChatHistory(agsXMPP.protocol.client.MessageType chatType, string id, int count, string sendTime, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string qid = xmppClient.GetChatHistory(chatType, id, count, sendTime);
            ActionId(qid, action);
        }

        public void GetChatHistoryList(Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetChatHistoryList();
            ActionId(id, action);
        }

        #endregion

        #region 消息

        /// <summary>
        /// 根据消息ID获取服务端的状态消息
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="action"></param>
        public void GetNoticeMessageForIds(string ids, Action<WelriLix.agsXMPPNet.EventArg.XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetNoticeMessageForIds(ids);
            ActionId(id, action);
        }



        /// <summary>
        /// A null action registers nothing, so the reply is dropped. TryAdd keeps the first
        /// callback if an id repeats.
        /// </summary>
        private void ActionId(string id, Action<XmppIqReturnEventArgs> action)
        {
            if (action != null)
            {
                dicIqReture.TryAdd(id, action);
            }
        }

        //接收消息并缓存消息
        private ConcurrentQueue<object> lstMessage;

        /// <summary>
        ///发送消息对象缓存队列
        /// </summary>
        /// <param name="msg"></param>
        public void QueueMessage(Message msg)
        {
            // lstMessage must already hold a queue; messages are only enqueued here.
            lstMessage.Enqueue(msg);
        }

        /// <summary>
        /// A group message is dropped when its sender resource equals the current user number and
        /// its id starts with "Msg_PC". Such a message is this client's own message echoed back by
        /// the room. The same user's messages from other clients, and all non-group messages, are
        /// queued.
        /// </summary>
        private void XmppClientOnMessageReceived(Message msg)
        {
            //接收消息对象缓存队列
            if (msg.Type == MessageType.groupchat)
            {
                string from = msg.From.Resource;
                string no = UserProxy.Instance.CurrentUserNo;
                if (from == no && msg.Id.StartsWith("Msg_PC"))
                {
                    return;
                }
            }
            QueueMessage(msg);
        }


        /// <summary>
        /// 发送消息回执
        /// </summary>
        /// <param name="id">消息id</param>
        /// <param name="msgType">消息类型</param>
        public void SendReceiptMessage(string id, MessageType msgType)
        {
            // A null or empty id sends no receipt.
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            xmppClient.SendReceiptsMessage(id, msgType);
        }




        public bool CanPeekMsgId(string msgId)
        {
            return conSendMessageIds.Contains(msgId);
        }


        #endregion

        /// <summary>
        /// Shared by ReadOrganInfo and the StartCheckConnect loop. The loop resets it to 0 whenever
        /// the user is not offline and raises it on each reconnect attempt.
        /// </summary>
        private int count;

        /// <summary>
        /// 获取组织机构信息
        /// </summary>
        /// <returns></returns>
        public JsonOrganizaion ReadOrganInfo()
        {
            // In full update mode ServerTime is reset to "0" only while count is 0; otherwise it
            // is always "0". Since the reconnect loop sets count back to 0, a later full update
            // can reset ServerTime again.
            if (AppInitProxy.Instance.OrgUpdateType == OrgUpdateType.FullUpdate)
            {
                if (count == 0)
                {
                    count ++;
                    AppInitProxy.Instance.ServerTime = "0";
                }
            }
            else
            {
                AppInitProxy.Instance.ServerTime = "0";
            }
            string st = AppInitProxy.Instance.ServerTime;
            JsonOrganizaion organ = null;
            // Turns the asynchronous request into a blocking call: the callback stores the result
            // and signals the event.
            AutoResetEvent mEvent = new AutoResetEvent(false);
            GetOrganInfo(st, arg =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    organ = arg.UserState as JsonOrganizaion;
                }
                else
                {
                    organ = null;
                }
                mEvent.Set();
            });
            // Waits at most 200000 ms (200 s). On timeout, or on a failed reply, the method
            // returns null.
            mEvent.WaitOne(200000);
            return organ;
        }

        #region 广播

        /// <summary>
        ///     群发消息
        /// </summary>
        /// <param name="meg"></param>
        /// <param name="isRoam"></param>
        public void SendMessage(BroadCastMessage meg, bool isRoam = true)
        {
            // meg.jBroadCast must be non-null; its organisation and user lists become the
            // broadcast targets.
            var mvc = new BroadMessageMvcModel
            {
                Body = meg.body,
                LstOrgan = meg.jBroadCast.orgList,
                LstUser = meg.jBroadCast.userList,
                Subject = meg.subject
            };
            xmppClient.SendBrocastMessage(mvc, isRoam);
        }

        #endregion










        /// <summary>
        /// 广播消息好友状态改变
        /// </summary>
        /// <param name="e"></param>
        private void XmppClientOnNoticeReceived(IqNoticeReceiveEventArgs e)
        {
            // Only OrgUpdate notices are handled. They are skipped while reading is paused, and a
            // full reload starts on a background task only when incremental update is off.
            if (e.NoticeType == IqNoticeType.OrgUpdate)
            {
                if (!IsReadMessage)
                {
                    return;
                }
                //推送过来的需要更新，去数据库找
                if (!AppInitProxy.Instance.IsIncreUpdate) //增量更新不下载全量数据
                {
                    Task.Factory.StartNew(
                        () => { OnLineRefreshDataHelper.LoadOrgandata(); }
                        );
                }
            }
        }


        #region 在线文件发送













        #endregion

        private void XmppClientOnPresenceReceived(Presence pre)
        {
            // Null presences are ignored. Any exception from handling, including the one for an
            // unknown room role, is logged with the presence text and not rethrown.
            if (pre == null) return;
            try
            {
                recivePresence_delegate(pre);
            }
            catch (Exception)
            {
                LogHelper.WriteLog(GetType(), "XmppClientOnPresenceReceived: " + pre.ToString());
            }
        }

        /// <summary>
        /// Two paths: a room presence changes group membership and returns, and any other presence
        /// updates a contact's status.
        /// </summary>
        private void recivePresence_delegate(agsXMPP.protocol.client.Presence pres)
        {
            if (pres.From == null)
            {
                LogHelper.WriteLog(GetType(), "Presence From=null value: " + pres.ToString());
                return;
            }
            if (pres.Type == PresenceType.error)
            {
                LogHelper.WriteLog(GetType(), "Presence error value: " + pres.ToString());
                return;
            }
            #region 监测群成员变化
            // For a room presence the user part of From is the room's local part, and the member's
            // number is in the resource.
            string userNo = pres.From.User;
            if (pres.MucUser != null)
            {
                //群用户状态变化
                string fromUserNo = pres.From.Resource;
                // Role none removes the member, moderator depends on affiliation, participant
                // becomes User, and visitor changes nothing. Any other role throws, which the
                // caller catches and logs.
                switch (pres.MucUser.Item.Role)
                {
                    case agsXMPP.protocol.x.muc.Role.none:
                        GroupFactory.RemoveUser(userNo, fromUserNo);
                        break;
                    case agsXMPP.protocol.x.muc.Role.moderator:
                        // Owner affiliation maps to Administrator and admin to User; none, member
                        // and outcast leave the stored role as it is.
                        switch (pres.MucUser.Item.Affiliation)
                        {
                            case agsXMPP.protocol.x.muc.Affiliation.owner:
                                //创建者，变管理员
                                GroupFactory.SetUserRole(userNo, pres.MucUser.Item.Jid.ToString(), GroupUserRole.Administrator);
                                break;
                            case agsXMPP.protocol.x.muc.Affiliation.admin:
                                GroupFactory.SetUserRole(userNo, pres.MucUser.Item.Jid.ToString(), GroupUserRole.User);
                                break;

                            case agsXMPP.protocol.x.muc.Affiliation.none:
                            case agsXMPP.protocol.x.muc.Affiliation.member:
                            case agsXMPP.protocol.x.muc.Affiliation.outcast:
                                break;
                        }
                        break;

                    case agsXMPP.protocol.x.muc.Role.participant:
                        GroupFactory.SetUserRole(userNo, pres.MucUser.Item.Jid.ToString(), GroupUserRole.User);
                        break;

                    case agsXMPP.protocol.x.muc.Role.visitor:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                return;
            }
            #endregion

            #region 用户状态

            // Before the status proxy exists, contact presences are logged and dropped.
            UserStatusProxy userStatusProxy = UserStatusProxy.Instance;
            if (userStatusProxy == null)
            {
                LogHelper.WriteLog(GetType(),
                    string.Format("recivePresence_delegate_1用户数据还未准备好，出错了！用户{0}更改状态：{1}", userNo, pres.Status));
                return;
            }
            String resource = pres.From.Resource;
            // Starts as UserState.Offline, so presence types other than available and unavailable also
            // store UserState.Offline. Status text takes precedence over Show, and Show values not
            // listed leave UserState.Offline.
            UserState state = UserState.Offline;
            //可以通过设置Show元素来告知好友您所处的状态。Show元素只适用于当用户的Presence状态为可用时的详细状态信息，而不适用于unavailable可用性类型。
            if (pres.Type == PresenceType.unavailable)
            {
                //非正常离线。
                state = UserState.Offline;
            }
            else if (pres.Type == PresenceType.available)
            {
                //1.用户状态设置，一定是系统自定义状态
                if (!string.IsNullOrWhiteSpace(pres.Status))
                {
                    // Non-empty status text is converted by UserStatus.GetUserStatus and decides
                    // the state alone, without looking at Show.
                    state = Common.UserStatus.GetUserStatus(pres.Status);
                }
                else
                {
                    // Without status text, Show decides: NONE is Online, chat is Disturb, away and
                    // xa are Leaveing, and dnd is Busy.
                    switch (pres.Show)
                    {
                        case agsXMPP.protocol.client.ShowType.NONE:
                            //在线
                            state = UserState.Online;
                            break;
                        case agsXMPP.protocol.client.ShowType.chat:
                            state = UserState.Disturb;
                            break;
                        case agsXMPP.protocol.client.ShowType.away:
                        case agsXMPP.protocol.client.ShowType.xa:
                            //隐身
                            state = UserState.Leaveing;
                            break;
                        case agsXMPP.protocol.client.ShowType.dnd:
                            //离开
                            state = UserState.Busy;
                            break;
                    }
                }
            }

            // The state is stored per user number together with the sending resource.
            userStatusProxy.SetUserStatus(userNo, state, resource);

            #endregion
        }

        /*  第三方业务处理方案   */

        /// <summary>
        /// Xmpp登陆失败后，自动重启机制
        /// 该方案目前只针对 获取 离线状态为 服务器离线的情况
        /// </summary>
        public void StartCheckConnect()
        {
            // Only the first call starts the loop, because nothing in this class sets isStart back
            // to false; the loop runs until the process ends.
            if (isStart)
            {
                return;
            }
            isStart = true;
            Task.Factory.StartNew(() =>
            {
                LogHelper.WriteLog(GetType(), "自动重连检测程序开始启动。");
                // Loop timing: it checks every 10 s while count is below 3, and every 60 s after
                // that. For example, three failed retries at 10 s spacing switch the loop to 60 s
                // until the status leaves UserState.Offline, which resets count to 0.
                while (true)
                {
                    if (UserStatusProxy.Instance != null)
                    {
                        if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
                        {
                            // Connecting only logs, OtherAddressLogin and ByOtherDevice reset the
                            // counter without retrying, and None tries to log in again.
                            switch (OffLineStatus)
                            {
                                case OffLineStatus.Connecting: LogHelper.WriteLog(GetType(), "自动重连连接中...");
                                    break;
                                case OffLineStatus.OtherAddressLogin:
                                case OffLineStatus.ByOtherDevice: count = 0;//不影响自动重连的计数.
                                    break;

                                case OffLineStatus.None:
                                    // Set before the attempt, so failures during it raise no
                                    // SOCKET_ERROR or AUTH_ERROR notification.
                                    IsAutoConnect = true;
                                    LogHelper.WriteLog(GetType(),
                                        "自动重连更改自己的状态：" + LastOnlineUserState);
                                    // Restores the state held in LastOnlineUserState. If that
                                    // state is UserState.Offline, StatusChanged logs out instead of
                                    // connecting.
                                    StatusChanged(LastOnlineUserState);
                                    // Counts failed attempts; three of them slow the loop to 60 s
                                    // checks.
                                    count++;
                                    break;
                            }
                        }
                        else
                        {
                            count = 0;
                        }
                    }

                    //自动重启机制,针对断网，服务器宕机后自动重启机制
                    if (count >= 3)
                    {
                        //三次无法登陆的情况，
                        Thread.Sleep(60000);
                    }
                    else
                    {
                        Thread.Sleep(1000*10);
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }


        private bool isStart;

        /// <summary>
        /// Written by XmppClientOnUserLoginResult and read by the StartCheckConnect loop to choose
        /// whether to reconnect.
        /// </summary>
        public OffLineStatus OffLineStatus;




        /// <summary>
        /// 第三方业务处理 更改短信中心消息条数.
        /// </summary>
        /// <param name="count">数据条数</param>
        public static void UpdateSmsCount(int count)
        {
            // Static, and independent of any connection: it only publishes the count on the
            // UpdateSmsCount Messenger token.
            Messenger.Default.Send(count, MessengerTokenEnum.UpdateSmsCount);
        }

        #region 消息与文件部分（实现在 XMPPServerProxy.Messages.cs、XMPPServerProxy.Files.cs）
        /// <summary>
        /// CreateReceiveMessageThread and RegistMessenger run in the constructor, while
        /// AttachMessageReceipt and DetachMessageReceipt run in InitXmpp and DisposeXmpp, so
        /// receipt handling follows the same client lifetime.
        /// </summary>
        partial void CreateReceiveMessageThread();
        partial void RegistMessenger();
        partial void AttachMessageReceipt();
        partial void DetachMessageReceipt();
        partial void OnLineFileHandShake(IChatMessageModel model);
        partial void HandleMeetingMessage(string subject, string body);
        partial void CheckLiveTemplateMessage(IChatMessageModel model, ClientMessageData data, ref bool isLiveTemplate);
        #endregion
    }
}
