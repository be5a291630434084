/*
 * Keeps a single XMPP client session for the application and routes everything that session sends
 * and receives. Each Login builds a new client and wires its events. LoginOut unwires them and
 * marks the user Offline. Login outcomes become facade notifications, OffLineStatus values and
 * Messenger broadcasts, and a polling loop retries the login while OffLineStatus is AuthError.
 * Server queries return an IQ id, and the caller's callback is stored under that id until the
 * matching reply event invokes it. Incoming messages pass through a concurrent queue drained by
 * one background task. Init must run before Login, because SetIpaddress dereferences
 * CompanyCodeInfo.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using agsXMPP;
using agsXMPP.protocol.client;
using AgsXmpp.protocol.extensions.revoke;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common.Common;
using WelriLix.Common.Extend;
using WelriLix.Common.Login;
using WelriLix.Common.ProcessProtocol;
using WelriLix.Common.Receive;
using WelriLix.Common.Receive.msginfo;
using WelriLix.Common.Request;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.core;
using WelriLix.Common;
using WelriLix.DataAccess.XMPP;
using WelriLix.mvc.Common.Dialog;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.MessageHandel;
using WelriLix.mvc.proxys.ThirdMessage;
using WelriLix.PlainObject;
using WelriLix.PlainObject.DataAnalysis;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.XMPP;
using WelriLix.PlainObject.XMPP.Json;
using WelriLix.PlainObject.XMPP.Json.Group;

namespace WelriLix.proxys
{
    /// <summary>
    /// A singleton reached through Instance. Its public request methods dereference xmppClient, so
    /// they need a prior Login.
    /// </summary>
    public class XMPPServerProxy : IProxy
    {
        /// <summary>
        /// Set by InitUser. StatusChanged reads UserName and PassWord from it to log in again, so
        /// InitUser must run before any status change that needs a reconnect.
        /// </summary>
        private UserData _data;

        public const string LOGIN_STATUS = "_loginStatus";          //用户登录状态
        public const string ADD_USER_STATUS = "_addUserStatus";     //用户注册状态
        public const string SOCKET_ERROR = "_socketError";          //用户登录的socket错误
        public const string AUTH_ERROR = "_authError";    

        /// <summary>
        /// Replaced with a new client on every Login by InitXmpp and null until the first one.
        /// IsConnected, IsReadMessage and every request method call into it without a null check.
        /// </summary>
        private XmppClient xmppClient;
        /// <summary>
        /// Created on the first read of Instance and then reused for the life of the process.
        /// </summary>
        private static XMPPServerProxy instance;
        public delegate void ReceiveConnectChangedHandel(XmppConnectionState state);

        private UserState _userState;

        /// <summary>
        /// Maps an IQ id returned by the client to the callback that should receive the reply.
        /// InitXmpp replaces it with an empty dictionary, so callbacks registered before a re-login
        /// are discarded.
        /// </summary>
        private ConcurrentDictionary<string, Action<XmppIqReturnEventArgs>> dicIqReture;
        /// <summary>
        /// While any handler is attached, connection changes go only to the handlers.
        /// XmppClientOnReceiveConnectChanged then skips its own Disconnected broadcast.
        /// </summary>
        public event ReceiveConnectChangedHandel ReceiveConnectChanged;

        /// <summary>
        /// Typed as object, but the consumer task acts only on agsXMPP Message items and drops
        /// anything else without handling it.
        /// </summary>
        private ConcurrentQueue<object> lstMessage;

        /// <summary>
        /// The target id for which the chat type was last tracked. Consecutive analysis calls for
        /// the same target track the chat type only once.
        /// </summary>
        private string _lastAnalysisId;
        /// <summary>
        /// The receive task starts here, before any client exists, so lstMessage is never null when
        /// QueueMessage runs. IsAutoConnect starts false so that the first login failures reach the
        /// UI as notifications.
        /// </summary>
        private XMPPServerProxy()
        {
            CreateReceiveMessageThread();
            IsAutoConnect = false;
        }

        public XmppClient XmppClient
        {
            get
            {
                return xmppClient;
            }
        }

        public static XMPPServerProxy Instance
        {
            get
            {
                if (instance == null)
                    instance = new XMPPServerProxy();

                return instance;
            }
        }

        public string Key
        {
            get { return "XMPPServerProxy"; }
        }

        /// <summary>
        /// Assigned by Init. SetIpaddress reads LoginIp, LoginPort and CompanyCode from it on every
        /// Login.
        /// </summary>
        public CompanyCodeInfo CompanyCodeInfo { get; set; }


        /// <summary>
        /// Returns the same UserData instance as GetLoginUser, typed as object for the IProxy
        /// contract.
        /// </summary>
        public object Data
        {
            get { return _data; }
        }
        public UserData GetLoginUser()
        {
            return _data;
        }

        /// <summary>
        /// Must be set before InitUser, which resolves LocalSettingProxy through it, and before a
        /// login result arrives, because the result handler sends notifications through it.
        /// </summary>
        public IFacde facde { get; set; }


        /// <summary>
        /// 初始化选择地域
        /// </summary>
        /// <param name="companyCodeInfo"></param>
        public void Init(CompanyCodeInfo companyCodeInfo)
        {
            CompanyCodeInfo = companyCodeInfo;
            // Removing any earlier registration first means later resolutions of CompanyCodeInfo
            // from SimpleIoc return the object passed to this call.
            SimpleIoc.Default.Unregister<CompanyCodeInfo>();
            SimpleIoc.Default.Register<CompanyCodeInfo>(() => { return companyCodeInfo; });
        }
        /// <summary>
        /// Called from Login, so every login works on a new client, a new IQ callback map and a
        /// fresh set of event subscriptions.
        /// </summary>
        private void InitXmpp()
        {
            LogHelper.Info(string.Format("##122-1# XMPPServerInstance init start ##"));
            dicIqReture = new ConcurrentDictionary<string, Action<XmppIqReturnEventArgs>>();
            xmppClient = new XmppClient();
            // 180000 ms equals 3 minutes. The same limit is used for IQ requests and for message
            // sends.
            xmppClient.TimeoutSendIq = 180000;
            xmppClient.TimeoutSendMessage = 180000;
            xmppClient.UserLoginResult += XmppClientOnUserLoginResult;
            xmppClient.ReceiveConnectChanged += XmppClientOnReceiveConnectChanged;
            xmppClient.XmppIqReturn += XmppClientOnXmppIqReturn;

            xmppClient.MessageReceipted += XmppClientOnMessageReceipted;
            xmppClient.MessageReceived += XmppClientOnMessageReceived;

            xmppClient.PresenceReceived += XmppClientOnPresenceReceived;

            xmppClient.NoticeReceived += XmppClientOnNoticeReceived;
        }

        /// <summary>
        /// All seven handlers are removed before the client logs out, so anything the client raises
        /// while logging out no longer reaches this proxy. The field keeps pointing at the old
        /// client.
        /// </summary>
        private void DisposeXmpp()
        {
            if (xmppClient != null)
            {
                xmppClient.UserLoginResult -= XmppClientOnUserLoginResult;
                xmppClient.ReceiveConnectChanged -= XmppClientOnReceiveConnectChanged;
                xmppClient.XmppIqReturn -= XmppClientOnXmppIqReturn;
                xmppClient.MessageReceipted -= XmppClientOnMessageReceipted;
                xmppClient.MessageReceived -= XmppClientOnMessageReceived;
                xmppClient.PresenceReceived -= XmppClientOnPresenceReceived;
                xmppClient.NoticeReceived -= XmppClientOnNoticeReceived;
                xmppClient.LoginOut();
            }
        }

        /// <summary>
        /// Forwards connection state changes to subscribers of this proxy's own
        /// ReceiveConnectChanged event.
        /// </summary>
        private void XmppClientOnReceiveConnectChanged(XmppConnectionState state)
        {
            if (ReceiveConnectChanged != null)
                ReceiveConnectChanged.Invoke(state);
            else
            {
                // With no subscriber attached, only Disconnected is reported. It is recast as a
                // SocketError login result on the XMPPSERVERLOGIN token, and all other states are
                // ignored.
                if (state == XmppConnectionState.Disconnected)
                {
                    UserLoginEventArgs reArg = new UserLoginEventArgs()
                    {
                        Status = UserLoginStatus.SocketError,
                    };
                    Messenger.Default.Send<UserLoginEventArgs>(reArg, MessengerTokenEnum.XMPPSERVERLOGIN);
                }
            }
        }

        /// <summary>
        /// 获取有关人员当前的状态
        /// </summary>
        public UserState UserState
        {
            // Holds the state most recently requested through StatusChanged while disconnected. It
            // is not updated when the status changes on a live connection.
            get { return _userState; }
        }

        /// <summary>
        /// 登录回调消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XmppClientOnUserLoginResult(object sender, UserLoginEventArgs e)
        {
            // Each failure status logs out and sets OffLineStatus. AuthError, LoginsError,
            // SocketError and ServerLoginOut all set AuthError, which is the value the reconnect
            // loop retries on. DlicenseFail sets Duplicate, which stops retries. A local logout
            // sets Logining, which the loop only logs.
            switch (e.Status)
            {
                case UserLoginStatus.AuthError:
                    LoginOut();
                    OffLineStatus = OffLineStatus.AuthError;
                    // IsAutoConnect is true while the reconnect loop is retrying, so repeated
                    // automatic failures do not raise AUTH_ERROR or SOCKET_ERROR again.
                    // LoginsError and DlicenseFail notify in every case.
                    if (!IsAutoConnect)
                    {
                        facde.SendNotification(AUTH_ERROR, e.param);
                    }
                    break;
                case UserLoginStatus.LoginsError:
                    LoginOut();
                    OffLineStatus = OffLineStatus.AuthError;
                    facde.SendNotification(LOGIN_STATUS);
                    break;
                case UserLoginStatus.SocketError:
                        OffLineStatus = OffLineStatus.AuthError;
                        LoginOut();
                    if (!IsAutoConnect)
                    {
                        facde.SendNotification(SOCKET_ERROR);
                    }
                    break;
                case UserLoginStatus.DlicenseFail:
                    LoginOut();
                    OffLineStatus = OffLineStatus.Duplicate;
                    facde.SendNotification("_otherAddressLogin");
                    break;
                case UserLoginStatus.LocalLoginOut:
                    //自己退出
                    OffLineStatus = OffLineStatus.Logining;
                    break;
                case UserLoginStatus.ServerLoginOut:
                    //被服务器断线
                    LoginOut();
                    OffLineStatus = OffLineStatus.AuthError;
                    break;
            }
            // Runs for every status, including those with no case above, so Messenger listeners
            // see each login result.
            Messenger.Default.Send<UserLoginEventArgs>(e, MessengerTokenEnum.XMPPSERVERLOGIN);
        }

        public bool IsConnected()
        {
            // Throws NullReferenceException before the first Login, because xmppClient is still
            // null.
            return xmppClient.IsConnected();
        }

        /// <summary>
        /// 只更改状态，用在设置页面
        /// </summary>
        /// <param name="state"></param>
        public void ChangeStatusOnly(UserState state)
        {
            // Pushes the status without checking the connection and without reconnecting. Unlike
            // StatusChanged, it never triggers a login.
            xmppClient.ChangeStatus(state);
            UserStatusProxy.Instance.SetCurUserStatus(state);
        }

        /// <summary>
        /// 状态更改广播用户状态
        /// </summary>
        /// <param name="state"></param>
        public void StatusChanged(UserState state)
        {
            // Nothing happens when UserStatusProxy has no current status. If the user is currently
            // offline and picks Busy, IsConnected is false, so Busy is stored in _userState and a
            // full Login starts with the stored credentials.
            State oldState = UserStatusProxy.Instance.CurrentUserStatus();
            if (oldState == null)
                return;
            // The message is built before any change, so the log records the old state and the
            // requested one.
            string userinfo = string.Format("用户本人更改状态,原状态{0}，新状态{1}", oldState.UserState, state);

            if (state != UserState.Offline)
            {
                if (IsConnected())
                {
                    xmppClient.ChangeStatus(state);
                    UserStatusProxy.Instance.SetCurUserStatus(state);
                }
                else
                {
                    _userState = state;
                    Login(_data.UserName, _data.PassWord);
                }
            }
            else
            {
                // Choosing Offline logs out completely rather than sending an offline presence.
                LoginOut();
                UserStatusProxy.Instance.SetCurUserStatus(state);
            }
            LogHelper.WriteLog(GetType(), userinfo);
        }

        /// <summary>
        /// The result is not returned here. It arrives through the UserLoginResult event, which
        /// XmppClientOnUserLoginResult handles.
        /// </summary>
        public void Login(string userName, string password)
        {
            // The password is kept out of the log line and only the user name is recorded.
            string info = string.Format("#331#用户开始连接：用户名：{0} 密码：???", userName);
            LogHelper.WriteLog(GetType(), info);
            // InitXmpp must come first, because SetIpaddress returns without doing anything while
            // xmppClient is null.
            InitXmpp();
            SetIpaddress();

            xmppClient.Login(userName, password, false);
        }

        public void LoginOut()
        {
            // DisposeXmpp unwires the handlers and calls LoginOut on the client, and the check
            // below calls the client's LoginOut again on the same instance.
            DisposeXmpp();
            if (xmppClient != null)
                xmppClient.LoginOut();

            // Marking the user Offline here is what the reconnect loop in StartCheckConnect polls
            // for.
            UserStatusProxy userStatusProxy = UserStatusProxy.Instance;
            if (userStatusProxy != null)
                userStatusProxy.SetCurUserStatus(UserState.Offline);
        }

        //初始化用户信息
        public void InitUser(UserData userData)
        {
            // The JID is built as user name, "@" and the server DNS name: user "u1" with ServerDNS
            // "srv" gives "u1@srv". It is stored, together with the server settings, in the static
            // MyXmppObject used by other code.
            _data = userData;

            ILocalSetting localSetting = (facde.GetProxy("LocalSettingProxy")) as ILocalSetting;
            _data.UserJID = _data.UserName + "@" + localSetting.ServerDNS;
            MyXmppObject.RegisterUser = _data;
            MyXmppObject.ServiceJID = localSetting.ServerJID;
            MyXmppObject.ServerDNS = localSetting.ServerDNS;
        }

        /// <summary>
        /// 选择IP地域
        /// </summary>
        private void SetIpaddress()
        {
            // Does nothing before InitXmpp has created a client. The "Msg_PC" literal passed here
            // is the same prefix XmppClientOnMessageReceived matches on incoming group message
            // ids.
            if (xmppClient == null) return;
            ILocalSetting localSetting = LocalSettingProxy.GetInstance();
            xmppClient.SetAddress(localSetting.ServerDNS
                                    , localSetting.ServerJID
                                    , "Msg_PC"
                                    , CompanyCodeInfo.LoginIp
                                    , CompanyCodeInfo.LoginPort, CompanyCodeInfo.CompanyCode);
        }

        /// <summary>
        /// 是否可以读取消息
        /// </summary>
        public bool IsReadMessage
        {
            // Inverts the client's pause flag. Setting this to false pauses reading and also makes
            // organization notices skip the online refresh.
            get
            {
                return !xmppClient.IsPauseReadMessage;
            }
            set
            {
                xmppClient.IsPauseReadMessage = !value;
            }
        }

        /// <summary>
        /// 服务器信息返回
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void XmppClientOnXmppIqReturn(object sender, XmppIqReturnEventArgs e)
        {
            // A reply whose id has no stored callback is ignored entirely, including the password
            // and signature side effects in IqMessageHandel. Those side effects run on a pool
            // thread alongside the callback, so neither is guaranteed to finish first.
            Action<XmppIqReturnEventArgs> action;
            if (!dicIqReture.TryGetValue(e.IqId, out action)) return;

            if (action == null) return;
            Task.Factory.StartNew(m =>
            {
                IqMessageHandel(m as XmppIqReturnEventArgs);
            }, e);

            action(e);
        }

        /// <summary>
        /// On success, copies the new password or signature from SrcUserState into the logged-in
        /// user and the local database. ActionId stores only non-null callbacks, so this runs only
        /// for requests made with a callback.
        /// </summary>
        private void IqMessageHandel(XmppIqReturnEventArgs arg)
        {
            if (arg.Status == IqReceiveStatus.Success)
            {
                switch (arg.IqType)
                {
                    case IqReqReturnType.UpdatePassword:
                        MyXmppObject.RegisterUser.PassWord = arg.SrcUserState.ToString();
                        break;
                    case  IqReqReturnType.UpdateSigature:
                        UserProxy.Instance.UpdateSigatureDb(arg.SrcUserState.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        public void GetUserInfo(Action<XmppIqReturnEventArgs> action, string[] lstUserNo, bool isuserno = true)
        {
            // Sets the pattern every request wrapper below follows: the client sends the IQ and
            // returns its id, then ActionId stores the callback under that id for
            // XmppClientOnXmppIqReturn.
            string id = xmppClient.GetUserInfo(lstUserNo, isuserno);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取用户状态
        /// </summary>
        public void GetUserStatus(Action<XmppIqReturnEventArgs> action, params string[] lstUserNo)
        {
            // Each user number in the params array is sent in one request, and the single reply
            // goes to one callback.
            string id = xmppClient.GetUserStatus(lstUserNo);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取群组信息
        /// </summary>
        public void GetGroupInfo(string groupName, Action<XmppIqReturnEventArgs> action)
        {
            // Uses the client's discussion-group query with the given group name. The
            // parameterless overload below fetches the full group list instead.
            string id = xmppClient.GetGroupDiscussInfo(groupName);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取离线消息
        /// </summary>
        public void GetOffLineMessage(Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GetOffLineMessage(100); //获取100条
            ActionId(id, action);
        }

        /// <summary>
        /// 讨论组邀请成员
        /// </summary>
        public void AddGroupMember(string groupName, List<string> lstUser, Action<XmppIqReturnEventArgs> action)
        {
            // The whole list of users is invited with one IQ, so the callback fires once for the
            // batch.
            string id = xmppClient.GoupAddUser(groupName, lstUser);
            ActionId(id, action);
        }

        public void CreateGroup(JsonCreateGroup model, GroupDbType type, Action<XmppIqReturnEventArgs> action)
        {
            // The GroupDbType is passed through to the client together with the creation model.
            string id=  xmppClient.CreateGroup(model, type);
            ActionId(id, action);
        }

        /// <summary>
        /// 踢出群
        /// </summary>
        public void GroupKickOutUser(string groupName, List<string> lstUser, Action<XmppIqReturnEventArgs> action)
        {
            // All listed users are removed by one request and share one reply.
            string id = xmppClient.GroupKickOutUser(groupName, lstUser);
            ActionId(id, action);
        }

        /// <summary>
        /// 解散群
        /// </summary>
        public void GroupDismiss(string groupName, Action<XmppIqReturnEventArgs> action)
        {
            string id = xmppClient.GroupDismiss(groupName);
            ActionId(id, action);
        }

        public void SetAdmin(bool isAdmin, string groupName, Action<XmppIqReturnEventArgs> action, string userNo, string userName, string ownerName)
        {
            // The same call handles granting and removing admin rights, chosen by isAdmin.
            string id = xmppClient.SetAdmin(isAdmin, groupName, userNo, userName, ownerName);
            ActionId(id, action);
        }

        public void OverGroupAdmin(string groupName, string userNo, string userName, string overUserNo, string overUserName, Action<XmppIqReturnEventArgs> action)
        {
            // Both the current admin and the user taking over are sent by number and name.
            string id = xmppClient.OverGroupAdmin(groupName, userNo, userName, overUserNo, overUserName);
            ActionId(id, action);
        }

        public void OverGroupCreater(string groupName, string userNo, string userName, string overUserNo, string overUserName, Action<XmppIqReturnEventArgs> action)
        {
            // Mirrors OverGroupAdmin but uses the client's creator-transfer request.
            string id = xmppClient.OverGroupCreater(groupName, userNo, userName, overUserNo, overUserName);
            ActionId(id, action);
        }

        /// <summary>
        /// 退出群
        /// </summary>
        public void GroupExit(string groupName, Action<XmppIqReturnEventArgs> action)
        {
            // Only the group name is sent. The current user is implied by the session.
            string id = xmppClient.ExitGroup(groupName);
            ActionId(id, action);
        }

        /// <summary>
        /// 群共享
        /// </summary>
        public void GetGroupShareFileList(string groupName, Action<XmppIqReturnEventArgs> action)
        {
            // The reply arrives in the callback like every other request.
            string id = xmppClient.GetGroupShareFileList(groupName);
            ActionId(id, action);
        }

        /// <summary>
        /// 群添加文件
        /// </summary>
        public void AddGroupShareFileInfo(GroupFileModel model, Action<XmppIqReturnEventArgs> action)
        {
            // Registers the file model on the server. The upload of the file content is not part
            // of this call.
            string id = xmppClient.AddGroupShareFileInfo(model);
            ActionId(id, action);
        }

        /// <summary>
        /// 群共享删除文件
        /// </summary>
        public void DeleteGroupShareFile(string fileId, Action<XmppIqReturnEventArgs> action)
        {
            // Only the file id identifies the file, and no group name is sent.
            string id = xmppClient.DeleteGroupShareFile(fileId);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取用户数据
        /// </summary>
        /// <param name="action"></param>
        public void GetUserInitialData(Action<XmppIqReturnEventArgs> action)
        {
            // The callback receives whatever the client places in the reply arguments.
            string id = xmppClient.GetUserInitialData();
            ActionId(id, action);
        }

        /// <summary>
        /// 获取组织机构
        /// </summary>
        /// <param name="action"></param>
        public void GetOrganInfo(string serverTime, Action<XmppIqReturnEventArgs> action)
        {
           
            // ReadOrganInfo calls this method and chooses serverTime, using "0" to ask for the
            // full data set.
            string id = xmppClient.GetOrganInfo(serverTime);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取讨论组
        /// </summary>
        /// <param name="action"></param>
        public void GetDiscussInfo(Action<XmppIqReturnEventArgs> action)
        {
            // Fetches every discussion group of the current user in one request.
            string id = xmppClient.GetDisscussGroupInfo();
            ActionId(id, action);
        }

        /// <summary>
        /// 获取群组
        /// </summary>
        /// <param name="action"></param>
        public void GetGroupInfo(Action<XmppIqReturnEventArgs> action)
        {
            // Has no group name parameter, unlike the overload above, and asks for all groups.
            string id = xmppClient.GetGroupInfo();
            ActionId(id, action);
        }

        /// <summary>
        /// 获取项目组
        /// </summary>
        /// <param name="action"></param>
        public void GetProjectGroupInfo(Action<XmppIqReturnEventArgs> action)
        {
            // Follows the same id-and-callback flow as the group queries.
            string id = xmppClient.GetProjectGroupInfo();
            ActionId(id, action);
        }


        /// <summary>
        /// 群修改名称
        /// </summary>
        public void UpdateGroupSubject(string groupName, string subject, Action<XmppIqReturnEventArgs> action)
        {
            // The new subject and the group name go in a single request.
            string id = xmppClient.UpdateGroupSubject(groupName, subject);
            ActionId(id, action);
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        public void UpdateUserPassword(string password, Action<XmppIqReturnEventArgs> action)
        {
            // The locally stored password changes only when the reply is Success, through
            // IqMessageHandel, and only if action is not null.
            string id = xmppClient.UpdateUserPassword(password);
            ActionId(id, action);
        }

        public void UpdateUserSigature(string userNo, string sigature, Action<XmppIqReturnEventArgs> action)
        {
            // The local signature row is updated only by IqMessageHandel, after a successful reply
            // that has a callback.
            string id = xmppClient.UpdateUserSigature(sigature);
            ActionId(id, action);
        }

        /// <summary>
        /// 获取用户关系
        /// </summary>
        /// <param name="usernos"></param>
        /// <param name="action"></param>
        public void GetUserRelation(string[] usernos, Action<XmppIqReturnEventArgs> action)
        {
            // All user numbers go in one request, and the callback receives the combined result.
            string id = xmppClient.GetUserRelation(usernos);
            ActionId(id, action);
        }

        /// <summary>
        /// 在线获取老的聊天记录
        /// </summary>
        public void GetChatHistory(agsXMPP.protocol.client.MessageType chatType, string id, int count, string sendTime, Action<XmppIqReturnEventArgs> action)
        {
            // iqId is kept apart from id because id here is the chat target whose history is
            // requested, while iqId keys the callback.
            string iqId = xmppClient.GetChatHistory(chatType, id, count, sendTime);
            ActionId(iqId, action);

        }

        /// <summary>
        /// 从服务器获取最近聊天
        /// </summary>
        /// <param name="action"></param>
        public void GetChatHistoryList(Action<XmppIqReturnEventArgs> action)
        {
            // Lists recent conversations held on the server. The callback receives the result.
            string id = xmppClient.GetChatHistoryList();
            ActionId(id, action);
        }

        /// <summary>
        /// 从服务器公告消息
        /// </summary>
        public void GetNoticeMessageForIds(string ids, Action<XmppIqReturnEventArgs> action)
        {
            // ids is passed as one string, so any joining of several ids happens in the caller.
            string id = xmppClient.GetNoticeMessageForIds(ids);
            ActionId(id, action);
        }

        /// <summary>
        /// 撤回消息
        /// </summary>
        /// <param name="model"></param>
        public void RevokeMessage(IChatMessageModel model)
        {

            // The message type derived from the model's concrete class is used both for the server
            // request and, on success, for the local Revoke.
            agsXMPP.protocol.client.MessageType t = MessageCatcheProxy.GetMessageType(model);
            string id = xmppClient.RevokeMessage(model.TargetId, model.MsgId, t, model.Mtime);
            ActionId(id, args =>
            {
                RevokeMessageResult(model, args);
            });
        }

        /// <summary>
        /// Every status other than Success shows the same dialog, whose text is about the
        /// two-minute revoke limit.
        /// </summary>
        private void RevokeMessageResult(IChatMessageModel model, XmppIqReturnEventArgs args)
        {
            if (args.Status == IqReceiveStatus.Success)
            {
                HandelRevokeMessage(model);
                return;
            }
            DialogHelper.ShowDialog(null, "发送时间超过2分钟的消息，不能被撤回。", "提示", null);
        }

        /// <summary>
        /// Group messages return early and get no local revoke here. Other models become a Revoke
        /// built from their target, id and type, which is then applied.
        /// </summary>
        public void HandelRevokeMessage(IChatMessageModel model)
        {
            if (model is groupMessageModel)
            {
                return;
            }
            AgsXmpp.protocol.extensions.revoke.Revoke result = new Revoke()
            {
                ChatId = model.TargetId,
                MsgId = model.MsgId,
                Type = MessageCatcheProxy.GetMessageType(model)
            };
            result.RevokeMessage();
        }


        private void ActionId(string id, Action<XmppIqReturnEventArgs> action)
        {
            // A null callback is not stored, so the reply is ignored. TryAdd keeps the first
            // callback if the same id is registered twice.
            if (action != null)
                dicIqReture.TryAdd(id, action);
        }

        /// <summary>
        /// Also used by receipt handling to push a sent live message into the same processing path
        /// as received ones.
        /// </summary>
        public void QueueMessage(agsXMPP.protocol.client.Message msg)
        {
            lstMessage.Enqueue(msg);
        }

        private void XmppClientOnMessageReceived(agsXMPP.protocol.client.Message msg)
        {
            // Drops group messages that return from the room with the current user's number as the
            // resource and an id starting with the literal passed to SetAddress. All other
            // messages are queued.
            if (msg.Type == agsXMPP.protocol.client.MessageType.groupchat
                && msg.From.Resource == UserProxy.Instance.CurrentUserNo
                && msg.Id.StartsWith("Msg_PC"))
            {
                return;
            }

            QueueMessage(msg);
        }

        /// <summary>
        /// A Success receipt for a chat model sets the server time as Mtime and stores the model
        /// once: TryTakeSendMessageId removes the id, so a repeated receipt for it stores nothing.
        /// Notice models are never stored. A failure receipt marks the model failed when it has an
        /// id. A broadcast follows only when something was recorded.
        /// </summary>
        private void XmppClientOnMessageReceipted(MessageReceiptEventArgs e)
        {
            bool isSuccess = false;
            if (e.SendStatus == MessageSendStatus.Success)
            {
                if (e.SrcUserState is IChatMessageModel)
                {
                    IChatMessageModel model = e.SrcUserState as IChatMessageModel;
                    model.IsRevoke = false;
                    model.Mtime = e.UserState.ToString();
                    if (!(model is noticeMessageModel))
                    {
                        string msgId = model.MsgId;

                        if (TryTakeSendMessageId(msgId))
                        {
                            ChatHistoryHelper.Instance.Insert(model);
                            MessageCatcheProxy.Instance.InSendCompletedMessage(model, true, model.Mtime);
                            isSuccess = true;
                        }
                    }
                }
                else if (e.SrcUserState is LiveMessageSendParam)
                {
                    LiveMessageSendParam lm = e.SrcUserState as LiveMessageSendParam;
                    if (lm.IsInCache)
                    {
                        agsXMPP.protocol.client.Message msg = lm.Param as agsXMPP.protocol.client.Message;
                        msg.SendTime = e.UserState.ToString();
                        QueueMessage(msg);
                        isSuccess = true;
                    }

                    // Live message receipts always return here, so they are never broadcast on
                    // MESSAGERRECEIVEDMESSAGEID.
                    return;
                }
            }
            else
            {
                IChatMessageModel model = e.SrcUserState as IChatMessageModel;
                if (model != null && !string.IsNullOrEmpty(model.MsgId))
                {
                    MessageCatcheProxy.Instance.InSendCompletedMessage(model, false, string.Empty);
                    isSuccess = true;
                }
            }
            if (isSuccess)
            {
                Messenger.Default.Send<MessageReceiptEventArgs>(e, MessengerTokenEnum.MESSAGERRECEIVEDMESSAGEID);
            }
        }

        /// <summary>
        /// 发回执消息
        /// </summary>
        /// <param name="id"></param>
        /// <param name="msgType"></param>
        public void SendReceiptMessage(string id, agsXMPP.protocol.client.MessageType msgType)
        {
            // An empty or null id sends nothing.
            if (string.IsNullOrEmpty(id))
                return;
            xmppClient.SendReceiptsMessage(id, msgType);
        }

        /// <summary>
        /// 发送聊天消息
        /// </summary>
        /// <param name="target"></param>
        /// <param name="msgType"></param>
        public string SendMessage(string msg, string target, agsXMPP.protocol.client.MessageType msgType, bool isFileReceipt, Func<bool> func)
        {
            // File receipts and headline messages are not cached locally. An ordinary chat message
            // that is not a file receipt is cached as sent before func is consulted.
            bool isInCache = !isFileReceipt && msgType != agsXMPP.protocol.client.MessageType.headline;/*控制回执文件是否存本地*/
            // The client builds the model and passes it to this callback. The callback's bool
            // result is returned to the client, and the method returns only the model's MsgId.
            return xmppClient.SendMessage(msg, target, msgType, isFileReceipt, model =>
            {
                if (isInCache)
                {
                    InMessage(model, false);
                }


                if (func != null)
                {
                    bool b = func();
                    // When func returns false, the model is marked as a failed send at once. A
                    // synthetic Failure receipt is broadcast from another task after 50 ms, by
                    // which time this callback has returned false.
                    if (!b)
                    {
                        MessageCatcheProxy.Instance.InSendCompletedMessage(model, false, string.Empty);
                        Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(50);
                            Messenger.Default.Send(
                                new WelriLix.agsXMPPNet.EventArg.MessageReceiptEventArgs()
                                {
                                    SrcUserState = model,
                                    SendStatus = MessageSendStatus.Failure,
                                    MsgId = model.MsgId
                                }
                                , MessengerTokenEnum.MESSAGERRECEIVEDMESSAGEID);
                        });

                    }
                    return b;
                }

                return true;
            }).MsgId;
        }

        /// <summary>
        /// 发送系统消息
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="target"></param>
        /// <returns></returns>
        public string SendAutoReplyMessage(string msg, string target)
        {
            // The text is HTML-encoded before sending. The model is cached through the auto-reply
            // path only after the client call returns, with no send callback.
            msg = System.Web.HttpUtility.HtmlEncode(msg);
            IChatMessageModel model = xmppClient.SendMessage(msg, target, agsXMPP.protocol.client.MessageType.chat, false, null);
            InMessage(model, true);
            return model.MsgId;
        }

        private void InMessage(IChatMessageModel model, bool isAutoReply)
        {
            // Registering the id lets a later Success receipt pass TryTakeSendMessageId and be
            // written to chat history.
            conSendMessageIds.Add(model.MsgId);
            if (isAutoReply)
            {
                MessageCatcheProxy.Instance.InCacheMessage(model);
                return;
            }
            MessageCatcheProxy.Instance.InSendMessage(model);
        }

        /// <summary>
        /// Checks membership without removing the id, so a later receipt can still consume it.
        /// </summary>
        public bool CanPeekMsgId(string msgId)
        {
            return conSendMessageIds.Contains(msgId);
        }
        /// <summary>
        /// 发送广播消息
        /// </summary>
        /// <param name="meg"></param>
        /// <param name="isRoam"></param>
        public void SendMessage(BroadCastMessage meg, bool isRoam = true)
        {
            // Copies the broadcast body, subject, organization list and user list into a
            // BroadMessageMvcModel. isRoam is passed to the client unchanged.
            BroadMessageMvcModel broadModel = new BroadMessageMvcModel
            {
                Body = meg.body,
                LstOrgan = meg.jBroadCast.orgList,
                LstUser = meg.jBroadCast.userList,
                Subject = meg.subject

            };
            xmppClient.SendBrocastMessage(broadModel, isRoam);
        }

        private void CreateReceiveMessageThread()
        {
            lstMessage = new ConcurrentQueue<object>();
            // A single long-running consumer processes messages strictly in queue order. An
            // exception is logged and that message is lost. The 10 ms sleep after every pass caps
            // throughput at about 100 messages per second.
            Task.Factory.StartNew(() =>
            {
                object arg;
                while (true)
                {
                    try
                    {
                        if (lstMessage.TryDequeue(out arg))
                        {
                            agsXMPP.protocol.client.Message msg = arg as agsXMPP.protocol.client.Message;
                            if (msg != null)
                            {
                                msg.HandelMessage();
                            }
                        }
                        else
                        {
                            // An empty queue is polled again after 100 ms plus the 10 ms below,
                            // roughly every 110 ms.
                            Thread.Sleep(100);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(GetType(), "消息解析出错：" + ex);
                    }
                    Thread.Sleep(10);

                }
            }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Group models check the group, chat models check the user, and notice models always pass.
        /// Any other model type, or any exception during the lookup, returns false.
        /// </summary>
        public static bool CheckUserIsExist(IChatMessageModel model)
        {
            try
            {
                if (model is groupMessageModel)
                {
                    return GroupFactory.GetGroupModel(model.TargetId) != null;
                }
                if (model is chatMessageModel)
                {
                    return UserProxy.Instance.GetUserBy(model.TargetId) != null;
                }
                if (model is noticeMessageModel)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        public void SendAnalysisMessage(string targetId, AnalysisChatType type, params AnalysisMessageType[] messageTypes)
        {
            // None values and duplicates are removed first. For (None, X, X) the list becomes [X],
            // and when nothing remains even the chat type is not tracked.
            var messageType = messageTypes
                .Where(m => m != AnalysisMessageType.None)
                .Distinct()
                .ToList();
            if (!messageType.Any())
                return;

            // The first call for target "a" tracks the chat type and each message type. A second
            // call for "a" tracks only the message types, until a different target comes in
            // between.
            if (CheckAnalysisTargetId(targetId))
                TrackAnalysisData(type);

            foreach (var t in messageType)
            {
                TrackAnalysisData(t);
            }
        }

        /// <summary>
        /// Updates _lastAnalysisId as a side effect, so calling it alone affects the next
        /// SendAnalysisMessage.
        /// </summary>
        private bool CheckAnalysisTargetId(string targetId)
        {
            if (_lastAnalysisId == targetId)
                return false;

            _lastAnalysisId = targetId;
            return true;
        }

        /// <summary>
        /// An enum value without a DataAnalysisAttribute is ignored. A non-null message replaces
        /// the attribute's Value as the event value.
        /// </summary>
        public void TrackAnalysisData(Enum ex, string message = null)
        {
            var attr = ex.GetAttribute<DataAnalysisAttribute>();
            if (attr == null)
                return;

            AlreRa.GarmeNixLocator.Current.Track("$ClientClick", new Dictionary<string, object>
            {
                { "eventKey", attr.Key },
                { "eventValue", message??attr.Value }
            });
        }

        /// <summary>
        /// 公告消息
        /// </summary>
        /// <param name="e"></param>
        private void XmppClientOnNoticeReceived(IqNoticeReceiveEventArgs e)
        {
            // Only organization notices are acted on. They are skipped while reading is paused or
            // while AppInitProxy reports an incremental update in progress. The reload runs on a
            // pool thread, so the event is not blocked.
            if (e.NoticeType == IqNoticeType.Organization)
            {
                if (IsReadMessage == false) return;
                if (AppInitProxy.Instance.IsIncreUpdate) return;
                //在线更新
                Task.Factory.StartNew(() =>
                    {
                        OnLineRefreshDataHelper.LoadOrgandata();
                    });

            }
        }

        /// <summary>
        /// Blocks the calling thread until the IQ reply or the timeout. The field count is shared
        /// with the reconnect loop, which sets it to 0 when the user is online, so in incremental
        /// mode the next call after a reconnect fetches full data again.
        /// </summary>
        public JsonOrganizaion ReadOrganInfo()
        {

            if (AppInitProxy.Instance.OrgUpdateType == OrgUpdateType.Increment) //增量更新时，ServerTime 为本地保持的时间
            {
                // In incremental mode only the first call, with count at 0, forces a full fetch
                // with "0". Later calls send the stored ServerTime.
                if (count == 0)
                {
                    count++;
                    AppInitProxy.Instance.ServerTime = "0";
                }
            }
            else
            {
                AppInitProxy.Instance.ServerTime = "0"; //每次都是全量获取
            }
            string serverTime = AppInitProxy.Instance.ServerTime;

            JsonOrganizaion organ = null;
            // The callback sets the event from the reply thread, and the wait below releases this
            // thread.
            AutoResetEvent mEvent = new AutoResetEvent(false);
            GetOrganInfo(serverTime, arg =>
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

            // Waits at most 200000 ms (200 s). After a timeout or a failed reply, the method
            // returns null.
            mEvent.WaitOne(200000);
            return organ;
        }

        /// <summary>
        /// Any exception from handling, including the one thrown for an unknown room role, is
        /// logged together with the presence and swallowed.
        /// </summary>
        private void XmppClientOnPresenceReceived(Presence pre)
        {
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
        /// Shared counter. StartCheckConnect counts automatic retries in it to slow polling, and
        /// ReadOrganInfo uses its zero value to force one full organization fetch.
        /// </summary>
        private int count;

        /// <summary>
        /// Presences carrying MUC user data update group roles and return. All others update the
        /// sender's status in UserStatusProxy.
        /// </summary>
        private void recivePresence_delegate(Presence pres)
        {
            if (pres.From == null)
            {
                LogHelper.WriteLog(GetType(), "Presence From=null value: " + pres.ToString());
                return;
            }
            if (pres.Type == agsXMPP.protocol.client.PresenceType.error)
            {
                LogHelper.WriteLog(GetType(), "Presence error value: " + pres.ToString());
                return;
            }
            // For room presences this user part is passed to GroupFactory together with the
            // resource. For ordinary presences it is the user whose status changes.
            string curUserNo = pres.From.User;
            if (pres.MucUser != null)
            {
                string curRes = pres.From.Resource;
                // Role none removes the member. Moderator and participant with admin or owner
                // affiliation set a role. Visitor and other affiliations change nothing, and an
                // unlisted role throws.
                switch (pres.MucUser.Item.Role)
                {
                    case agsXMPP.protocol.x.muc.Role.none:
                        GroupFactory.RemoveUser(curUserNo, curRes);
                        break;
                    case agsXMPP.protocol.x.muc.Role.participant:
                        {
                            switch (pres.MucUser.Item.Affiliation)
                            {
                                case agsXMPP.protocol.x.muc.Affiliation.none:
                                    break;
                                case agsXMPP.protocol.x.muc.Affiliation.admin:
                                    GroupFactory.SetUserRole(curUserNo, pres.MucUser.Item.Jid.ToString(),
                                                             GroupUserRole.Admin);
                                    break;
                                case agsXMPP.protocol.x.muc.Affiliation.owner:
                                    GroupFactory.SetUserRole(curUserNo, pres.MucUser.Item.Jid.ToString(),
                                                             GroupUserRole.Owner);
                                    break;
                                case agsXMPP.protocol.x.muc.Affiliation.outcast:
                                    break;
                                case agsXMPP.protocol.x.muc.Affiliation.member:
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case agsXMPP.protocol.x.muc.Role.moderator:
                        GroupFactory.SetUserRole(curUserNo, pres.MucUser.Item.Jid.ToString(),
                                                                     GroupUserRole.Moderator);
                        break;
                    case agsXMPP.protocol.x.muc.Role.visitor:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                return;
            }
            // Presence that arrives before UserStatusProxy exists is logged and dropped.
            UserStatusProxy statusProxy = UserStatusProxy.Instance;
            if (statusProxy == null)
            {
                LogHelper.WriteLog(GetType(), string.Format("recivePresence_delegate_1用户数据还未准备好，出错了！用户{0}更改状态：{1}", curUserNo, pres.Status));
                return;
            }
            string rece = pres.From.Resource;
            // Presence types other than available and unavailable keep this default and mark the
            // sender Offline.
            UserState curState = UserState.Offline;
            if (pres.Type == agsXMPP.protocol.client.PresenceType.unavailable)
            {
                curState = UserState.Offline;
            }
            else if (pres.Type == agsXMPP.protocol.client.PresenceType.available)
            {
                // Status text takes precedence over Show. For an available presence with empty
                // Status and Show away, the result is Hidden.
                if (!string.IsNullOrWhiteSpace(pres.Status))
                {
                    curState = UserStatus.GetUserStatus(pres.Status);
                }
                else
                {
                    switch (pres.Show)
                    {
                        case ShowType.NONE:
                            curState = UserState.Online;
                            break;
                        case ShowType.away:
                        case ShowType.xa:
                            curState = UserState.Hidden;
                            break;
                        case ShowType.chat:
                            curState = UserState.Busy;
                            break;
                        case ShowType.dnd:
                            curState = UserState.DisTurb;
                            break;
                    }
                }
            }
            statusProxy.SetUserStatus(curUserNo, curState, rece);
        }
        /// <summary>
        /// 获取退出类型
        /// </summary>
        public OffLineStatus OffLineStatus
        {
            // Written by the login result handler. StartCheckConnect reads it to decide whether to
            // retry.
            get;
            set;
        }
        /// <summary>
        /// 是否自动连接
        /// </summary>
        public bool IsAutoConnect
        {
            // Set to true by the reconnect loop before each retry, which suppresses the AUTH_ERROR
            // and SOCKET_ERROR notifications.
            get;
            set;
        }
        /// <summary>
        /// 上一次退出状态
        /// </summary>
        private UserState LastOnlineUserState;

        private bool isStart;

        /// <summary>
        /// Polls every 10 s. While the user is Offline with OffLineStatus AuthError, each tick
        /// re-applies LastOnlineUserState through StatusChanged and adds 1 to count. After three
        /// such retries, ticks slow to 60 s until the user is online again or the status becomes
        /// LocalLoginOut or Duplicate, which reset count.
        /// </summary>
        public void StartCheckConnect()
        {
            // isStart ensures repeated calls do not start more than one polling loop.
            if (isStart == false)
            {
                isStart = true;
                Task.Factory.StartNew(() =>
                {
                    LogHelper.WriteLog(GetType(), "自动重连检测程序开始启动。");
                    while (true)
                    {
                        State currentStatus = UserStatusProxy.Instance != null ? UserStatusProxy.Instance.CurrentUserStatus() : null;
                        if (currentStatus != null)
                        {
                            if (currentStatus.UserState == UserState.Offline)
                            {
                                switch (OffLineStatus)
                                {
                                    case OffLineStatus.Logining:
                                        LogHelper.WriteLog(GetType(), "自动重连连接中...");
                                        break;
                                    case OffLineStatus.LocalLoginOut:
                                    case OffLineStatus.Duplicate:
                                        count = 0;
                                        break;
                                    case OffLineStatus.AuthError:
                                        IsAutoConnect = true;
                                        LogHelper.WriteLog(GetType(), "自动重连更改自己的状态：" + LastOnlineUserState);
                                        StatusChanged(LastOnlineUserState);
                                        count++;
                                        break;
                                }
                            }
                            else
                            {
                                count = 0;
                            }
                        }
                        if (count >= 3)
                        {
                            Thread.Sleep(60000);
                        }
                        else
                        {
                            Thread.Sleep(10 * 1000);
                        }
                    }
                }, TaskCreationOptions.LongRunning);
            }
        }

        /// <summary>
        /// Ids of messages this client sent. InMessage adds them, and TryTakeSendMessageId removes
        /// one when its Success receipt arrives.
        /// </summary>
        private ConcurrentBag<string> conSendMessageIds = new ConcurrentBag<string>();

        /// <summary>
        /// ConcurrentBag cannot remove a given value, so items are taken until the match and the
        /// others are added back. For {a,b,c} and "b", it may take c, then b, and then restore c.
        /// Only one occurrence is removed, and the cost grows with the items taken first.
        /// </summary>
        private bool TryTakeSendMessageId(string msgId)
        {
            // The lock serializes concurrent take-and-restore passes. InMessage adds without
            // taking it, which the bag itself permits.
            lock (conSendMessageIds)
            {
                List<string> others = new List<string>();
                string id;
                bool found = false;
                while (conSendMessageIds.TryTake(out id))
                {
                    if (id == msgId)
                    {
                        found = true;
                        break;
                    }
                    others.Add(id);
                }
                foreach (string other in others)
                {
                    conSendMessageIds.Add(other);
                }
                return found;
            }
        }

        public void ThirdNoticeHandel(IChatMessageModel model)
        {
            // A model whose message carries no ThirdMessageData is ignored.
            ThirdMessageData data = model.Message.GetMessageData<ThirdMessageData>();
            if (data == null) return;
            ThirdMessageInCache(model, data);
        }

        /// <summary>
        /// Copies the notice model, subject, source message and time onto the data before caching
        /// it, so the cached entry can reach its originating model.
        /// </summary>
        private void ThirdMessageInCache(IChatMessageModel model, ThirdMessageData data)
        {
            // The proxy instance is fetched on first use and then kept in the field.
            if (thirdMessageProxy == null)
                thirdMessageProxy = ThirdMessageProxy.Instance;

            data.NoticeMessageModel = model;
            data.Subject = model.Subject;
            data.SourceMessage = model.Message;
            data.Mtime = model.Mtime;
            thirdMessageProxy.InCacheMessage(data);
        }



        public bool IsStartLogin = true;


        ThirdMessageProxy thirdMessageProxy;

        /// <summary>
        /// Static. It broadcasts the count on the THIRDMESSAGEACTION token, and its count parameter
        /// has nothing to do with the instance field of the same name.
        /// </summary>
        public static void UpdateSmsCount(int count)
        {
            Messenger.Default.Send(count, MessengerTokenEnum.THIRDMESSAGEACTION);
        }
    }
}
