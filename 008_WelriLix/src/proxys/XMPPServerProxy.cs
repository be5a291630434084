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
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.ThirdMessage;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.XMPP;
using WelriLix.PlainObject.XMPP.Json.Group;
using WelriLix.ViewModels.Meeting.MeetingUser;
using Group = WelriLix.PlainObject.XMPP.Json.Group.Group;
using Message = agsXMPP.protocol.client.Message;
using STATE =agsXMPP.XmppConnectionState;

namespace WelriLix.proxys
{
    /// <summary>
    ///     Xmpp服务端Ip代理层
    /// </summary>
    public class XMPPServerProxy : IProxy
    {
        #region 系统通知

        public const string LOGIN_STATUS = "_loginStatus";

        public const string ADD_USER_STATUS = "_addUserStatus";

        public const string SOCKET_ERROR = "_socketError";

        public const string AUTH_ERROR = "_authError";

        #endregion

        /// <summary>
        /// Ids of messages sent through InMessage. The bag is unordered and can hold duplicates.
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

        /// <summary>
        /// Pending inbound online-file transfers keyed by the sender's Key. An entry lives from a
        /// successful bind until completion, bind failure or handoff through RECEIVE_P2P_PORT.
        /// </summary>
        private List<OnLineReceiveParam> _onLineReceiveLst = new List<OnLineReceiveParam>();

        private XmppClient xmppClient;
        public XMPPServerProxy()
        {
            // The queue is created here, before any client exists, so QueueMessage never sees a
            // null queue.
            CreateReceiveMessageThread();
            IsAutoConnect = false;
            RegistMessenger();
        }

        public event ReceiveConnectChangedHandel ReceiveConnectChanged;

        public delegate void ReceiveConnectChangedHandel(STATE state);

        public XmppClient XmppClient
        {
            get { return xmppClient; }
        }
        /// <summary>
        ///     当前用户状态
        /// </summary>
        private UserState userState;

        /// <summary>
        /// The state that the reconnect loop restores after an unplanned disconnect.
        /// </summary>
        public UserState LastOnlineUserState;

        public UserState UserState
        {
            get { return userState; }
        }

        private static XMPPServerProxy instance;

        /// <summary>
        /// The first access builds the proxy, which starts the receive thread and registers for
        /// RECEIVE_P2P_PORT.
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
            get { return _data; }
        }

        public UserData GetLoginUser()
        {
            return _data;
        }

        public IFacde facde { get; set; }

        public void Init(CompanyCodeInfo companyCodeInfo)
        {
            CompanyCodeInfo = companyCodeInfo;
        }

        #endregion

        public void InitXmpp()
        {
            // Detaches and logs out the previous client before it is replaced, so its events stop
            // reaching this proxy. The callback table is also replaced, so callbacks for requests
            // sent on the old connection will never fire.
            DisposeXmpp();
            dicIqReture = new ConcurrentDictionary<string, System.Action<agsXMPPNet.EventArg.XmppIqReturnEventArgs>>();
            xmppClient = new XmppClient();
            // 3 * 60 * 1000 = 180000 ms, which is three minutes for both iq and message sends.
            xmppClient.TimeoutSendIq = 3 * 60 * 1000;
            xmppClient.TimeoutSendMessage = 3 * 60 * 1000;
            xmppClient.UserLoginResult += XmppClientOnUserLoginResult;
            xmppClient.ReceiveConnectChanged += XmppClientOnReceiveConnectChanged;
            xmppClient.XmppIqReturn += XmppClientOnXmppIqReturn;
            xmppClient.MessageReceipted += XmppClientOnMessageReceipted;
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
        /// Xmpp连接状态发生变化
        /// </summary>
        /// <param name="state"></param>
        private void XmppClientOnReceiveConnectChanged(STATE state)
        {

            // A subscriber receives every state. Only when there is none is Disconnected turned
            // into a ConFail login status message.
            if (ReceiveConnectChanged != null)
            {
                ReceiveConnectChanged(state);
            }
            else if (state == STATE.Disconnected)
            {
                agsXMPPNet.EventArg.UserLoginEventArgs loginEventArgs = new agsXMPPNet.EventArg.UserLoginEventArgs
                {
                    Status = WelriLix.PlainObject.Enum.UserLoginStatus.ConFail
                };
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(loginEventArgs, MessengerTokenEnum.UPDATE_LOGIN_STATUS);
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
            // Every branch that calls LoginOut also detaches this proxy from the client, so no
            // further events from that connection arrive here. OffLineStatus.None lets
            // StartCheckConnect log in again. ByOtherResource stops it from doing so.
            // ServerDisconnect keeps the connection objects and only records ByServer.
            switch (e.Status)
            {
                case WelriLix.PlainObject.Enum.UserLoginStatus.SaslParameterFail:
                    LoginOut();
                    OffLineStatus = OffLineStatus.None;
                    // While IsAutoConnect is true, a failed retry raises no AUTH_ERROR, so
                    // repeated background attempts produce no user-facing notifications.
                    if (!IsAutoConnect)
                    {
                        facde.SendNotification(AUTH_ERROR, e.param);
                    }
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.XmppOtherServerLogin:
                    LoginOut();
                    OffLineStatus = OffLineStatus.None;
                    facde.SendNotification(LOGIN_STATUS, null);
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.ConFail:
                    OffLineStatus = OffLineStatus.None;
                    LoginOut();
                    if (!IsAutoConnect)
                    {
                        facde.SendNotification(SOCKET_ERROR, null);
                    }
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.OtherResourceLogin:
                    LoginOut();
                    OffLineStatus = OffLineStatus.ByOtherResource;
                    facde.SendNotification("_otherAddressLogin", null);
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.ServerDisconnect:
                    OffLineStatus = OffLineStatus.ByServer;
                    break;
                case WelriLix.PlainObject.Enum.UserLoginStatus.ReSeizeMsg1:
                    LoginOut();
                    OffLineStatus = OffLineStatus.None;
                    break;
            }
            // Every status is forwarded here, including statuses no case handles.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(e, MessengerTokenEnum.UPDATE_LOGIN_STATUS);
        }


        public bool IsConnected()
        {
            return xmppClient.IsConnected();
        }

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
            State us = UserStatusProxy.Instance.CurrentUserStatus();
            if (us == null)
            {
                return;
            }
            string sLog = string.Format("用户本人更改状态,原状态{0}，新状态{1}", us.UserState, state);
            // Any state other than UserState.Q changes presence when connected. Otherwise it
            // stores the state and logs in again with the saved credentials. UserState.Q logs out.
            // Nothing happens when there is no current status.
            if (state != UserState.Q)
            {
                if (IsConnected())
                {
                    xmppClient.ChangeStatus(state);
                    UserStatusProxy.Instance.SetCurUserStatus(state);
                }
                else
                {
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

        public void Login()
        {
            // InitUser must run first, because the credentials come from _data.
            Login(_data.UserName, _data.PassWord);
        }

        public void Login(string userName, string password)
        {
            var str = string.Format("#331#用户开始连接：用户名：{0} 密码：???", userName);
            LogHelper.WriteLog(GetType(), str);
            // Order matters: InitXmpp creates the client, SetIpaddress silently does nothing while
            // the client is null, and Login needs the address. CompanyCodeInfo must be set through
            // Init or SetCompanyCodeInfo beforehand.
            InitXmpp();
            SetIpaddress();
            xmppClient.Login(userName, password);
        }

        public void LoginOut()
        {
            // Handlers are detached before logout, so events caused by this logout do not reach
            // this proxy. The local status becomes UserState.Q whatever the connection state.
            DisposeXmpp();
            if (xmppClient != null)
            {
                xmppClient.LoginOut();
            }
            if (UserStatusProxy.Instance != null)
            {
                UserStatusProxy.Instance.SetCurUserStatus(UserState.Q);
            }
        }

        public void InitUser(UserData userData)
        {
            _data = userData;
            ILocalSetting localSetting = facde.GetProxy("LocalSettingProxy") as ILocalSetting;
            // The JID is UserName + "@" + ServerDNS. For example, "1001" and "chat" give
            // "1001@chat".
            _data.UserJID = _data.UserName + "@" + localSetting.ServerDNS;

            MyXmppObject.RegisterUser = _data;
            MyXmppObject.ServiceJID = localSetting.ServerJID;
            MyXmppObject.ServerDNS = localSetting.ServerDNS;
        }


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
        /// Inverts the client's pause flag, and needs a client to exist.
        /// </summary>
        public bool IsReadMessage
        {
            get { return !xmppClient.IsPauseReadMessage; }
            set { xmppClient.IsPauseReadMessage = !value; }
        }

        #region Xmpp处理返回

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

            if (!dicIqReture.TryGetValue(e.IqId, out ac))
            {
                return;
            }
            if (ac != null)
            {
                // The registered callback runs on the thread that raised XmppIqReturn, while
                // IqMessageHandel runs on a pool thread, so the two may finish in either order. A
                // reply whose id has no registered callback is ignored, so IqMessageHandel only
                // runs for requests that went through ActionId with a non-null action.
                Task.Factory.StartNew(m => IqMessageHandel(m as XmppIqReturnEventArgs), e);
                ac(e);
            }
        }

        private void IqMessageHandel(XmppIqReturnEventArgs arg)
        {
            // Only successful replies update local data.
            if (arg.Status != IqReceiveStatus.OK)
            {
                return;
            }
            switch (arg.IqType)
            {
                case IqReqReturnType.ModifyStatus:
                    MyXmppObject.RegisterUser.PassWord = arg.SrcUserState.ToString();
                    break;
                case IqReqReturnType.ModifySignature:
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
        /// 撤回消息
        /// </summary>
        /// <param name="model"></param>
        public void RevokeMessage(IChatMessageModel model)
        {
            // Group models are revoked as groupchat, and all other models as chat.
            MessageType type = model is groupMessageModel
                ? MessageType.groupchat
                : MessageType.chat;
            var id = xmppClient.RevokeMessage(model.TargetId, model.MsgId, type, model.Mtime);
            ActionId(id,
                args => { RevokeMessageResult(model, args); });
        }

        /// <summary>
        /// Every non-OK status shows the same two-minute text, including a timeout.
        /// </summary>
        private void RevokeMessageResult(IChatMessageModel model, XmppIqReturnEventArgs args)
        {
            if (args.Status == IqReceiveStatus.OK)
            {
                HandelRevokeMessage(model);
            }
            else
            {
                DialogHelper.ShowDialog(null, "发送时间超过2分钟的消息，不能被撤回。");
            }
        }

        /// <summary>
        /// Links the request's iq id to its callback. A null action registers nothing, so that
        /// reply is dropped in XmppClientOnXmppIqReturn. If an id repeats, TryAdd keeps the first
        /// callback.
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
            lstMessage.Enqueue(msg);
        }

        private void XmppClientOnMessageReceived(Message msg)
        {
            //接收消息对象缓存队列
            if (msg.Type == MessageType.groupchat)
            {
                string from = msg.From.Resource;
                string no = UserProxy.Instance.CurrentUserNo;
                // Group chat messages from the current user's number whose id starts with "Msg_PC"
                // are dropped before queuing. Group messages from other users, and other message
                // types, always queue.
                if (from == no && msg.Id.StartsWith("Msg_PC"))
                {
                    return;
                }
            }
            QueueMessage(msg);
        }

        private void XmppClientOnMessageReceipted(MessageReceiptEventArgs e)
        {
            // Despite its name, this also becomes true for a failed send. It only decides whether
            // UPDATE_MESSAGE_STATUS is broadcast.
            bool isSendSuccess = false;

            if (e.SendStatus == MessageSendStatus.OK)//消息发送成功
            {
                if (e.SrcUserState is IChatMessageModel)
                {
                    var userState = e.SrcUserState as IChatMessageModel;
                    userState.IsRevoke = false;
                    // The server's send time arrives in e.UserState and replaces the local Mtime.
                    userState.Mtime = e.UserState.ToString();
                    // Notice models stop here. They are not stored in history, and no status
                    // broadcast is sent for them.
                    if (userState is noticeMessageModel)
                    {
                        return;
                    }
                    var id = userState.MsgId;
                    if (conSendMessageIds.TryTake(out id))
                    {
                        ChatHistoryHelper.Instance.Insert(userState);
                        MessageCatcheProxy.Instance.InSendCompletedMessage(userState, true, userState.Mtime);
                        isSendSuccess = true;
                    }
                }
                else if (e.SrcUserState is LiveMessageSendParam)
                {
                    var srcUserstate = e.SrcUserState as LiveMessageSendParam;
                    // A cached live message is queued again as if it had been received, stamped
                    // with the server send time. The return skips the status broadcast in either
                    // case.
                    if (srcUserstate.IsInCache)
                    {
                        var msg = srcUserstate.Param as Message;
                        msg.SendTime = e.UserState.ToString();
                        QueueMessage(msg);
                        isSendSuccess = true;
                    }
                    return;
                }
            }
            else//消息发送失败
            {
                // A failure is only recorded and broadcast when the model has a MsgId.
                if (e.SrcUserState is IChatMessageModel && !string.IsNullOrEmpty((e.SrcUserState as IChatMessageModel).MsgId))
                {
                    MessageCatcheProxy.Instance.InSendCompletedMessage(e.SrcUserState as IChatMessageModel, false, string.Empty);
                    isSendSuccess = true;
                }
            }

            //消息发送成功其中，更新Tag，对历史记录发送成功状态进行调整.
            if (isSendSuccess)
            {
                Messenger.Default.Send(e, MessengerTokenEnum.UPDATE_MESSAGE_STATUS);
            }
        }

        /// <summary>
        /// 发送消息回执
        /// </summary>
        /// <param name="id">消息id</param>
        /// <param name="msgType">消息类型</param>
        public void SendReceiptMessage(string id, MessageType msgType)
        {
            if (string.IsNullOrEmpty(id))
            {
                return;
            }
            xmppClient.SendReceiptsMessage(id, msgType);
        }

        /// <summary>
        /// 消息发送
        /// </summary>
        /// <param name="msg">消息内容</param>
        /// <param name="target">目标ID</param>
        /// <param name="msgType">消息类型</param>
        /// <param name="isFileReceipt">是否文件消息回执</param>
        /// <param name="func">发送前置方法，返回false,改消息被拦截，不会发送.如发送文件，对sign登陆的用户无法进行此操作</param>
        /// <returns>uuid</returns>
        public string SendMessage(string msg, string target, MessageType msgType, bool isFileReceipt,
            Func<bool> func)
        {
            //检测类型
            bool isInCache = !isFileReceipt && msgType != MessageType.headline;
            // The callback runs before the send. The message is cached first, so a send blocked by
            // func is already in the cache and is then marked as failed.
            return xmppClient.SendMessage(msg, target, msgType, isFileReceipt, model =>
            {
                if (isInCache)
                {
                    InMessage(model, false);
                }
                if (func != null)
                {
                    var b = func();
                    if (!b)
                    {
                        MessageCatcheProxy.Instance.InSendCompletedMessage(model, false, string.Empty);

                        //马上手动回调，通知消息发送失败，并进行后续调整
                        Task.Factory.StartNew(() =>
                        {
                            Thread.Sleep(50);
                            Messenger.Default.Send(new MessageReceiptEventArgs()
                            {
                                SrcUserState = model,
                                SendStatus = MessageSendStatus.Fail,
                                MsgId = model.MsgId
                            }, MessengerTokenEnum.UPDATE_MESSAGE_STATUS);
                        });
                    }
                    return b;
                }
                return true;
            }).MsgId;
        }

        /// <summary>
        /// 自动回复
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="target"></param>
        public string SendAutoReplyMessage(string msg, string target)
        {
            // Auto-reply text is HTML-encoded before sending.
            msg = System.Web.HttpUtility.HtmlEncode(msg);
            IChatMessageModel model = xmppClient.SendMessage(msg, target, MessageType.chat, false, null);
            // Auto replies go into the receive-side cache instead of the sending cache, but their
            // ids are still tracked in conSendMessageIds.
            InMessage(model, true);
            return model.MsgId;
        }

        /// <summary>
        /// 消息进入消息池子咯
        /// 消息发送队列，
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isAutoReply"></param>
        private void InMessage(IChatMessageModel model, bool isAutoReply)
        {
            conSendMessageIds.Add(model.MsgId);
            if (isAutoReply)
            {
                MessageCatcheProxy.Instance.InCacheMessage(model);
            }
            else
            {
                MessageCatcheProxy.Instance.InSendMessage(model);
            }
        }

        public bool CanPeekMsgId(string msgId)
        {
            string _msgId = msgId;
            return conSendMessageIds.TryPeek(out _msgId);
        }


        #endregion

        /// <summary>
        /// Shared with the reconnect loop in StartCheckConnect, which increments and resets it.
        /// </summary>
        private int count;

        /// <summary>
        /// 获取组织机构信息
        /// </summary>
        /// <returns></returns>
        public JsonOrganizaion ReadOrganInfo()
        {
            // For AllUpdate, ServerTime is reset to "0" only on the first call. Later calls send
            // the stored ServerTime. For any other update type, it is "0" on every call.
            if (AppInitProxy.Instance.OrgUpdateType == OrgUpdateType.AllUpdate)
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
            AutoResetEvent mEvent = new AutoResetEvent(false);
            GetOrganInfo(st, arg =>
            {
                if (arg.Status == IqReceiveStatus.OK)
                {
                    organ = arg.UserState as JsonOrganizaion;
                }
                else
                {
                    organ = null;
                }
                mEvent.Set();
            });
            // Blocks the caller for up to 200000 ms (200 s). It returns null on a non-OK reply or
            // on timeout.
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
        ///     接收消息线程
        /// </summary>
        private void CreateReceiveMessageThread()
        {
            // A single long-running consumer handles queued messages one at a time, in arrival
            // order. It sleeps 100 ms when the queue is empty and 10 ms after every item, so it
            // handles at most about 100 messages per second. Objects that are not Message are
            // dequeued and discarded.
            lstMessage = new ConcurrentQueue<object>();
            Task.Factory.StartNew(() =>
            {
                object msg = null;
                while (true)
                {
                    try
                    {
                        if (lstMessage.TryDequeue(out msg))
                        {
                            if (msg is Message)
                            {
                                HandelMessage(msg as Message);
                            }
                        }
                        else
                        {
                            Thread.Sleep(100);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing message is logged and skipped, and the loop keeps running.
                        LogHelper.WriteLog(GetType(), "消息解析出错：" + ex);
                    }
                    Thread.Sleep(10);
                }
            }, TaskCreationOptions.LongRunning);
        }


        /// <summary>
        /// 验证消息合法性
        /// 1.用户编号在用户库中存在
        /// 2.讨论、临时项目组存在
        /// 目前支持用户，讨论组，群聊
        /// 已知情况：断网或者弱网情况下，进入某个界面会获取聊天记录，此时某个邀请用户的时候，聊天瞬间的聊天记录可能会被请求到，但是被邀请用户邀请的消息迟到
        /// </summary>
        private bool CheckUserIsExist(IChatMessageModel model)
        {
            // A lookup that throws counts as missing, and any model type not listed is rejected.
            try
            {
                if (model is groupMessageModel)
                {
                    var group = GroupFactory.GetGroupModel((model as groupMessageModel).TargetId);
                    return group != null;
                }
                if (model is chatMessageModel)
                {
                    var chat = model as chatMessageModel;
                    return UserProxy.Instance.GetUserBy(chat.TargetId)!=null;
                }
                if (model is noticeMessageModel)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        ///  消息处理仓库，针对聊天界面的缓存消息，组装好对象后发送消息通知
        /// </summary>
        /// <param name="msg"></param>
        private void HandelMessage(agsXMPP.protocol.client.Message msg)
        {
            #region 处理消息撤回

            // Each branch returns, so only the first matching rule handles a message. The order
            // is: revoke, subject-only change, receipt, recipient notice, then normal chat.
            if (HandelRevokeMessage(msg))
            {
                return;
            }

            #endregion

            #region 处理群昵称更改

            if (msg.Body == null && msg.Subject != null)
            {
                GroupFactory.UpdateSubject(msg.From.User, msg.Subject);
                return;
            }

            #endregion

            #region  首先处理接收角标

            //进一步处理接收回执
            if (msg.Body == null && msg.Received != null)
            {
                var received = msg.SelectSingleElement<agsXMPP.protocol.extensions.msgreceipts.Received>();
                var msgId = received.GetAttribute("id");
                var type = received.GetAttribute("type");
                ReceiveReceiptType t = ReceiveReceiptType.OldMessage;
                // If the type attribute is missing or cannot be parsed, TryParse sets t to the
                // enum's default value, so the OldMessage value given above does not survive.
                Enum.TryParse(type, out t);
                MessageCatcheProxy.Instance.SetOtherResourceReceipt(msgId, t);
                return;
            }

            #endregion

            #region 处理同资源接收消息

            if (msg.Recipient != null)
            {
                EncodeNoticeMessage(msg);
                return;
            }

            #endregion

            //记录接受的都是推送过来的消息
            var model = MessageCatcheProxy.GetChatModel(msg,msg.Type==agsXMPP.protocol.client.MessageType.groupchat?MessageType.groupchat: MessageType.chat);
            if (!CheckUserIsExist(model))
            {
                return;
            }
            var clientMessage = ChatProcess2.GetMessageData(model.Message);
            if (clientMessage == null)
            {
                return;
            }
            if (ChatProcess2.IsOnlineFileSend(clientMessage))
            {
                HandelOnLineFileHandShakeMessage(model);
                //在线文件的握手消息不显示在聊天界面,不缓存.
                return;
            }

            #region 处理直播消息

            if (XmppServerLive.IsLiveTemplateMessage(model, clientMessage))
            {
                return;
            }
            #endregion

            #region 过滤消息

            // File receipts are dropped when GetMessageIsReceive is false for the model.
            if (!MessageCatcheProxy.GetMessageIsReceive(model) && ChatProcess2.IsFileReceipt(clientMessage))
            {
                return;
            }
            #endregion

            //缓存聊天记录
            MessageCatcheProxy.Instance.InCacheMessage(model);
            // Every message that passes the filters is cached, but only chat and groupchat types
            // are written to history.
            if (msg.Type == agsXMPP.protocol.client.MessageType.chat ||
                msg.Type == agsXMPP.protocol.client.MessageType.groupchat)
            {
                ChatHistoryHelper.Instance.Insert(model);
            }
            //这个消息在缓存成功后才去查看是否需要回复。
            if (model is chatMessageModel && MessageCatcheProxy.GetMessageIsReceive(model))
            {
                AutoMessageReply(model.FromUserNo, clientMessage);
            }
        }

        /// <summary>
        /// 处理消息撤回
        /// 都是通知处理，没有消息体处理
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool HandelRevokeMessage(Message msg)
        {
            // Any message with a revoke element is consumed here, even when ChatId or MsgId is
            // empty, so it never reaches normal chat handling.
            if (msg.Revoke == null)
            {
                return false;
            }
            if (string.IsNullOrEmpty(msg.Revoke.ChatId))
            {
                return true;
            }
            if (string.IsNullOrEmpty(msg.Revoke.MsgId))
            {
                return true;
            }
            // In a one-to-one revoke whose ChatId is the current user's number, the chat is keyed
            // by msg.To.User instead.
            if (msg.Type != MessageType.groupchat&&msg.Revoke.ChatId== UserProxy.Instance.CurrentUserNo)
            {
                msg.Revoke.ChatId = msg.To.User;
            }
            RevokeMessage(msg.Revoke);
            return true;
        }

        /// <summary>
        /// 处理撤回消息请求
        /// </summary>
        /// <param name="model"></param>
        public void HandelRevokeMessage(IChatMessageModel model)
        {
            // Group messages are not revoked locally by this method. Only other model types are.
            if (model is groupMessageModel)
            {
                return;
            }
            var revoke = new Revoke()
            {
                ChatId = model.TargetId,
                MsgId = model.MsgId,
                Type = model is chatMessageModel ? MessageType.chat : MessageType.groupchat
            };
            RevokeMessage(revoke);       
        }

        /// <summary>
        /// 撤回消息
        /// </summary>
        /// <param name="revoke"></param>
        public void RevokeMessage(Revoke revoke)
        {
            // The cache is updated before the UI notice, and history is updated last.
            MessageCatcheProxy.Instance.RevokeMessage(revoke.ChatId,revoke.MsgId);
            Messenger.Default.Send(revoke, MessengerTokenEnum.RECEIVE_REVOKE_MESSAGE);
            ChatHistoryHelper.Instance.RevokeMessage(revoke.Type,revoke.MsgId);
        }

        /// <summary>
        /// 同资源登陆消息或通知
        /// 首先讲通知与系统通知分开处理，
        /// 接着分析 收到后角标的业务，
        /// </summary>
        /// <param name="msg"></param>
        private void EncodeNoticeMessage(agsXMPP.protocol.client.Message msg)
        {
            var model = MessageCatcheProxy.GetChatModel(msg, MessageType.headline);
            // A blank Recipient marks a notice from another system. Live bodies go to the meeting
            // handler. Everything else is stored only if CheckUserIsExist accepts it, which notice
            // models always do.
            if (string.IsNullOrWhiteSpace(msg.Recipient))
            {
                ThirdNoticeHandel(model as noticeMessageModel);
                return;
            }
            if (ChatProcess2.IsLive(msg.Body))
            {
                msg.Subject.HandleMeetingMessage(msg.Body);
                return;
            }
            if (CheckUserIsExist(model))
            {
                MessageCatcheProxy.Instance.InCacheMessage(model);
                ChatHistoryHelper.Instance.Insert(model);
            }
        }

        /// <summary>
        /// 自动回复
        /// </summary>
        /// <param name="userNo"></param>
        /// <param name="clientMessage"></param>
        private void AutoMessageReply(string userNo, ClientMessageData clientMessage)
        {
            // Replies only to contacts found in the local user store, and only when the current
            // status is UserState.Z, D or N and auto reply is enabled.
            if (clientMessage == null)
            {
                return;
            }
            //如果联系人库中有这个人，就应该回复。
            if (UserProxy.Instance.GetUserBy(userNo) != null)
            {
                var status = UserStatusProxy.Instance.CurrentUserStatus().UserState;
                if ((status == UserState.Z || status == UserState.D ||
                    status == UserState.N) && AppInitProxy.Instance.IsAutoReply) //监测是否开启了自动回复
                {
                    //首先验证是否是文件发送的角标信息.
                    if (ChatProcess2.IsFileReceipt(clientMessage))
                    {
                        return;
                    }
                    //验证消息是否是自动回复，
                    if (!ChatProcess2.IsAutoReply(clientMessage))
                    {
                        var autoReply =
                            (AppFacde.GetInstance().GetProxy("AutoReplyProxy") as MessageReplyProxy).GetDefaultModel();
                        if (autoReply != null)
                        {
                            //组装自动消息前缀。
                            var replyMessage = string.Format("[自动回复]{0}", autoReply.Message);
                            replyMessage = ChatProcess2.EncodeAutoReplyMessage(replyMessage,
                                UserProxy.Instance.CurrentUser.UserName);
                            SendAutoReplyMessage(replyMessage, userNo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 广播消息好友状态改变
        /// </summary>
        /// <param name="e"></param>
        private void XmppClientOnNoticeReceived(IqNoticeReceiveEventArgs e)
        {
            // Only Notice events act, and not while message reading is paused. A full organisation
            // reload runs on a pool thread unless incremental update is on.
            if (e.NoticeType == IqNoticeType.Notice)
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

        /// <summary>
        /// 初始化注册事件
        /// </summary>
        private void RegistMessenger()
        {
            // Registered once, in the constructor, for the lifetime of the proxy.
            Messenger.Default.Register<OnLineReceiveParam>(this, MessengerTokenEnum.RECEIVE_P2P_PORT,
                GetOnLineReceiveInfo);
        }

        /// <summary>
        /// Hands the pending transfer's helper and message over to the caller's param and removes
        /// the entry. The completion handler is detached, so this proxy no longer records the final
        /// file status for it.
        /// </summary>
        private void GetOnLineReceiveInfo(OnLineReceiveParam param)
        {
            var rParam = GetParam(param.Key);
            if (rParam == null)
            {
                return;
            }
            _onLineReceiveLst.Remove(rParam);
            param.FileReceiveHelper = rParam.FileReceiveHelper;
            param.ChatMessageModel = rParam.ChatMessageModel;
            rParam.FileReceiveHelper.FileTransferCompleted -= ReceiveHelperOnFileTransferCompleted;
        }

        private OnLineReceiveParam GetParam(string key)
        {
            // Searches a snapshot copy, and the first entry with a matching Key wins. Null means
            // no pending transfer.
            return _onLineReceiveLst.ToList().FirstOrDefault(m => m.Key == key);
        }

        /// <summary>
        /// 处理在线文件握手消息
        /// </summary>
        /// <param name="model"></param>
        private void HandelOnLineFileHandShakeMessage(IChatMessageModel model)
        {
            // Type 1 is an incoming offer. If no local address or free port is found, no reply is
            // sent. Type 2 is the sender's side of the handshake. Other types are ignored.
            var data = ChatProcess2.GetMessageData(model.Message);
            var type = data.OnLineFile.Type;
            switch (type)
            {
                case 1: //请求.
                    var sendInfo = data.OnLineFile.SendInfo;
                    var address = HttpHelper.GetLocalAddress();
                    if (string.IsNullOrEmpty(address))
                    {
                        return;
                    }
                    var port = GetValidPort();
                    if (port < 0)
                    {
                        return;
                    }
                    var id = GetNoTransferId();

                    //通知对方，监听IP地址与端口

                    Task.Factory.StartNew(() =>
                    {
                        IFileReceiveHelper receiveHelper = null;
                        // Binding runs on a pool thread with a 2000 ms limit. Only a successful
                        // bind records the entry and sends the type 2 reply carrying address, port
                        // and id back to the sender.
                        if (StartPortBind(address, id, sendInfo.Key, port, out receiveHelper))
                        {
                            // Recorded before the reply goes out, so a transfer started after the
                            // reply finds its entry by Key.
                            _onLineReceiveLst.Add(new OnLineReceiveParam
                            {
                                ChatMessageModel = model,
                                FileReceiveHelper = receiveHelper,
                                Key = sendInfo.Key,
                                SendFileInfo = sendInfo
                            });
                            //发送握手消息
                            ChatMediatorBase.SendOnLineFileHandShage(new OnLineFileVo()
                            {
                                Type = 2,
                                ReceiveInfo = new OnLineRecevieFileInfo()
                                {
                                    Key = sendInfo.Key,
                                    Id = id,
                                    Address = address,
                                    Port = port
                                }
                            }, model.FromUserNo);//请求发送给了对方
                        }
                    });
                    break;
                case 2: //回执
                    var receiveInfo = data.OnLineFile.ReceiveInfo;
                    // Stamped with the handshake message time before being forwarded to the port
                    // listener.
                    receiveInfo.Time = model.Mtime;

                    //通知端口监听
                    Messenger.Default.Send(receiveInfo, MessengerTokenEnum.ONLINE_FILE_HELPER);
                    LogHelper.WriteLog("在线文件发送获取到接收握手消息回执：" + System.Web.HttpUtility.HtmlDecode(model.Message));
                    break;
            }
        }

        /// <summary>
        /// Handlers are attached before Bind so that bind results raised during Bind reach this
        /// proxy.
        /// </summary>
        private bool StartPortBind(string address, int id, string key, int port, out IFileReceiveHelper receiveHelper)
        {
            receiveHelper = FileTransferFactory.CreateP2pReceiveHelper(id, key);
            receiveHelper.FileReceiveBindCompleted += ReceiveHelperOnFileReceiveBindCompleted;
            receiveHelper.FileTransferCompleted += ReceiveHelperOnFileTransferCompleted;
            return receiveHelper.Bind(address, port, 2000);
        }

        /// <summary>
        /// Unknown keys are ignored, such as transfers already handed off or removed after a bind
        /// failure. Otherwise the entry is removed and one file status row is written.
        /// </summary>
        private void ReceiveHelperOnFileTransferCompleted(object sender, FileTransferCompletedEventArgs arg)
        {
            var key = (sender as IFileReceiveHelper).GetKey();
            var param = GetParam(key);
            if (param == null)
            {
                return;
            }
            _onLineReceiveLst.Remove(param);
            InsertOnlineReceiveFileStatus(new fileInfoModel()
            {
                fileId = param.SendFileInfo.Key,
                name = param.SendFileInfo.FileName,
                status = GetFileReceiveStatus(arg.Status).ToString(),
            });
        }

        public static void InsertOnlineReceiveFileStatus(fileInfoModel fileModel)
        {
            try
            {
                // The time is set when the row is inserted. Insert errors are logged and
                // swallowed.
                fileModel.mtime = DateTime.Now.ToString(DateTimeUtil.DateFormat2);
                FileProxy.GetInstance().Insert(fileModel);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("插入在线文件接收状态失败", ex);
            }
        }

        public static int GetFileReceiveStatus(FileTransferCompletedStatus completedStatus)
        {
            // Completion statuses with no case here map to 0.
            int status = 0;
            switch (completedStatus)
            {
                case FileTransferCompletedStatus.OK: status = 101;
                    break;
                case FileTransferCompletedStatus.File_0: status = 6;
                    break;

                case FileTransferCompletedStatus.File_2: status = 12;
                    break;

                case FileTransferCompletedStatus.Timeout: status = 2;
                    break;

                case FileTransferCompletedStatus.FailByWrite: status = 7;
                    break;

                case FileTransferCompletedStatus.Aborted: status = 14;
                    break;
            }
            return status;
        }

        /// <summary>
        /// Detaches itself, so each helper reports its bind result here at most once.
        /// </summary>
        private void ReceiveHelperOnFileReceiveBindCompleted(object sender, FileReceiveBindEventArgs arg)
        {
            var receiveHelper = sender as IFileReceiveHelper;
            receiveHelper.FileReceiveBindCompleted -= ReceiveHelperOnFileReceiveBindCompleted;
            switch (arg.Status)
            {
                case FileReceiveBindStatus.OK:
                    var param =
                        _onLineReceiveLst.ToList().FirstOrDefault(m => m.Key == receiveHelper.GetKey());
                    if (param == null)
                    {
                        return;
                    }
                    //设置本地文件发送初始状态
                    MessageCatcheProxy.Instance.InCacheMessage(param.ChatMessageModel);
                    ChatHistoryHelper.Instance.InsertLocalMessage(param.ChatMessageModel);
                    break;
                case FileReceiveBindStatus.Timeout:
                case FileReceiveBindStatus.Fail:
                    //2秒超时权限，
                    _onLineReceiveLst.RemoveAll(m => m.Key == receiveHelper.GetKey());
                    break;
            }
        }


        private int GetNoTransferId()
        {
            Random ran = new Random();
            // Random.Next excludes its upper bound, so the id is 0 to 255.
            int id = ran.Next(0, 256);
            return id;
        }

        private int GetValidPort()
        {
            return HttpHelper.GetUnUsedPort();
        }

        #endregion

        private void XmppClientOnPresenceReceived(Presence pre)
        {
            // A null presence is ignored. Any exception, including the one thrown for an
            // unexpected MUC role, is logged with the presence text and swallowed.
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
            // For MUC presence, From.User is the room and From.Resource is the member's number.
            string userNo = pres.From.User;
            if (pres.MucUser != null)
            {
                //群用户状态变化
                string fromUserNo = pres.From.Resource;
                // Role none removes the member from the cached group. Visitor, and moderator with
                // other affiliations, change nothing. Any other role value throws.
                switch (pres.MucUser.Item.Role)
                {
                    case agsXMPP.protocol.x.muc.Role.none:
                        GroupFactory.RemoveUser(userNo, fromUserNo);
                        break;
                    case agsXMPP.protocol.x.muc.Role.moderator:
                        switch (pres.MucUser.Item.Affiliation)
                        {
                            case agsXMPP.protocol.x.muc.Affiliation.owner:
                                //创建者，变管理员
                                GroupFactory.SetUserRole(userNo, pres.MucUser.Item.Jid.ToString(), GroupUserRole.Admin);
                                break;
                            case agsXMPP.protocol.x.muc.Affiliation.admin:
                                GroupFactory.SetUserRole(userNo, pres.MucUser.Item.Jid.ToString(), GroupUserRole.Member);
                                break;

                            case agsXMPP.protocol.x.muc.Affiliation.none:
                            case agsXMPP.protocol.x.muc.Affiliation.member:
                            case agsXMPP.protocol.x.muc.Affiliation.outcast:
                                break;
                        }
                        break;

                    case agsXMPP.protocol.x.muc.Role.participant:
                        GroupFactory.SetUserRole(userNo, pres.MucUser.Item.Jid.ToString(), GroupUserRole.Visitors);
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

            UserStatusProxy userStatusProxy = UserStatusProxy.Instance;
            if (userStatusProxy == null)
            {
                LogHelper.WriteLog(GetType(),
                    string.Format("recivePresence_delegate_1用户数据还未准备好，出错了！用户{0}更改状态：{1}", userNo, pres.Status));
                return;
            }
            String resource = pres.From.Resource;
            // Starts as UserState.Q, so presence types other than available and unavailable also
            // store UserState.Q. Status text takes precedence over Show, and Show values not
            // listed leave UserState.Q.
            UserState state = UserState.Q;
            //可以通过设置Show元素来告知好友您所处的状态。Show元素只适用于当用户的Presence状态为可用时的详细状态信息，而不适用于unavailable可用性类型。
            if (pres.Type == PresenceType.unavailable)
            {
                //非正常离线。
                state = UserState.Q;
            }
            else if (pres.Type == PresenceType.available)
            {
                //1.用户状态设置，一定是系统自定义状态
                if (!string.IsNullOrWhiteSpace(pres.Status))
                {
                    state = Common.UserStatus.GetUserStatus(pres.Status);
                }
                else
                {
                    switch (pres.Show)
                    {
                        case agsXMPP.protocol.client.ShowType.NONE:
                            //在线
                            state = UserState.A;
                            break;
                        case agsXMPP.protocol.client.ShowType.chat:
                            state = UserState.D;
                            break;
                        case agsXMPP.protocol.client.ShowType.away:
                        case agsXMPP.protocol.client.ShowType.xa:
                            //隐身
                            state = UserState.N;
                            break;
                        case agsXMPP.protocol.client.ShowType.dnd:
                            //离开
                            state = UserState.Z;
                            break;
                    }
                }
            }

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
            // isStart limits this to one loop per instance. Later calls return immediately.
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
                // until the status leaves UserState.Q, which resets count to 0.
                while (true)
                {
                    if (UserStatusProxy.Instance != null)
                    {
                        if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Q)
                        {
                            switch (OffLineStatus)
                            {
                                case OffLineStatus.ByServer: LogHelper.WriteLog(GetType(), "自动重连连接中...");
                                    break;
                                case OffLineStatus.ByOtherResource:
                                // A takeover by another resource or device resets the retry count
                                // but does not log in again.
                                case OffLineStatus.ByOtherDevice: count = 0;//不影响自动重连的计数.
                                    break;

                                case OffLineStatus.None:
                                    // Set before the retry so that a failing attempt does not
                                    // raise SOCKET_ERROR or AUTH_ERROR. Nothing in this class sets
                                    // it back to false after the constructor.
                                    IsAutoConnect = true;
                                    LogHelper.WriteLog(GetType(),
                                        "自动重连更改自己的状态：" + LastOnlineUserState);
                                    // Restores the state held in LastOnlineUserState. If that
                                    // state is UserState.Q, StatusChanged logs out instead of
                                    // connecting.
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

        public OffLineStatus OffLineStatus;


        /// <summary>
        /// 第三方server通知处理
        /// </summary>
        /// <param name="model"></param>
        private void ThirdNoticeHandel(noticeMessageModel model)
        {
            var thirdMessageData = ChatProcess2.GetMessageData<ThirdMessageData>(model.Message);
            if (thirdMessageData == null)
            {
                return;
            }
            ThirdMessageInCache(model, thirdMessageData);
        }

        /// <summary>
        /// 第三方业务处理.
        /// </summary>
        /// <param name="model"></param>
        /// <param name="data"></param>
        private void ThirdMessageInCache(noticeMessageModel model, ThirdMessageData data)
        {
            // Resolved on first use.
            if (_thirdMessageProxy == null)
            {
                _thirdMessageProxy = ThirdMessageProxy.Instance;
            }
            data.NoticeMessageModel = model;
            data.Subject = model.Subject;
            data.SourceMessage = model.Message;
            data.Mtime = model.Mtime;
            _thirdMessageProxy.InCacheMessage(data);
        }

        /// <summary>
        /// 第三方业务处理 更改短信中心消息条数.
        /// </summary>
        /// <param name="count">数据条数</param>
        public static void UpdateSmsCount(int count)
        {
            Messenger.Default.Send(count, MessengerTokenEnum.PUSH_GETUNREADMSG);
        }

        private ThirdMessageProxy _thirdMessageProxy;
    }
}
