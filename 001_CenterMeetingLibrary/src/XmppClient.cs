/*
 * Wraps one agsXMPP connection for a single conference room and turns protocol events into this
 * class's public events. Login builds a fresh connection, wires its handlers, registers the
 * presence and message route chains for the room JID and opens it. The routes later call the
 * public Receive, Add and Unlock methods, which only raise the matching events. RoomJid, UserJid
 * and Xmpp depend on state set by Login, so Login must run before they are read and before Close.
 */
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.protocol.sasl;
using agsXMPP.protocol.x.data;
using agsXMPP.protocol.x.muc;
using agsXMPP.protocol.x.muc.iq.owner;
using agsXMPP.sasl;
using agsXMPP.Xml.Dom;
using CenterMeetingLibrary.MessageRoute.Common;
using CenterMeetingLibrary.PresenceRoute.Common;
using System;
using WelriLix.Common;
using WelriLix.Common.Http;
using WelriLix.PlainObject.Enum;

namespace CenterMeetingLibrary
{
    public class XmppClient : IDisposable
    {
        #region PrivateField

        /// <summary>
        /// Local part of every room JID; it is fixed for the life of this client.
        /// </summary>
        private readonly string _roomName;
        private Jid _userJid;
        private XmppClientConnection _xmpp;

        /// <summary>
        /// Conference domain. With the default Server this is conference.im.chat.example.
        /// </summary>
        private string GroupServer
        {
            get
            {
                return "conference." + Server;
            }
        }



        #endregion

        #region Internal
        internal XmppClientConnection Xmpp
        {
            get
            {
                return _xmpp;
            }
        }

        internal Jid UserJid
        {
            get
            {
                return _userJid;
            }
        }

        internal Jid RoomJid
        {
            get
            {
                return RoomJidUser(_userJid.User);
            }
        }

        /// <summary>
        /// 裸JID
        /// </summary>
        internal Jid RoomBareJid
        {
            // Room address with no resource, used for group messages, subject changes and owner
            // configuration.
            get
            {
                return new Jid(_roomName, GroupServer, null);
            }
        }

        /// <summary>
        /// Occupant JID for any user in the room. SendPrivateMessage uses it to address one
        /// participant.
        /// </summary>
        internal Jid RoomJidUser(string userId)
        {
            return new Jid(_roomName, GroupServer, userId);
        }

        #endregion

        /// <summary> 连接服务器地址 </summary>
        public string ServerAddress { get; set; }= "im.chat.example";

        /// <summary> 服务器名称 </summary>
        public string Server { get; set; } = "im.chat.example";

        /// <summary> 端口：6000 </summary>
        public int Port { get; set; } = 6000;

        /// <summary> 资源名称 </summary>
        public string Resource { get; set; } = "meeting";


        /// <summary> 登录回调。</summary>
        public event Action<UserLoginStatus> OnLoginResult;

        /// <summary> 接收信息，发送人，信息，是否私信 </summary>
        public event Action<string, string, bool> OnMessage;

        /// <summary> 会议主题变更 </summary>
        public event Action<string> OnUpdateSubject;

        /// <summary> 添加用户与会 </summary>
        public event Action<string> OnAddUser;

        /// <summary> 添加用户与会成功 </summary>
        public event Action OnAddUserCompleted;

        /// <summary> 移除一个用户退出会议 </summary>
        public event Action<string> OnRemoveUser;

        /// <summary> 创建会议室解除之前事务，比如，sdk创建的房间，服务器只是告诉我们我们需要锁定</summary>
        public event Action OnUnlockCreateRoomPrivious;

        public XmppClient(string roomName)
        {
            _roomName = roomName;
        }

        /// <summary>
        /// Called by every Login, so each login gets a new connection with its own handler
        /// subscriptions. AutoPresence is off, so logging in announces nothing to the room until
        /// EnterRoom runs.
        /// </summary>
        private void CtorXmpp()
        {
            _xmpp = new XmppClientConnection();
            _xmpp.KeepAliveInterval = 60;
            _xmpp.AutoAgents = false;
            _xmpp.AutoPresence = false;
            _xmpp.AutoRoster = true;
            _xmpp.AutoResolveConnectServer = true;
            _xmpp.OnXmppConnectionStateChanged += XmppOnOnXmppConnectionStateChanged;
            _xmpp.OnSaslStart += XmppOnOnSaslStart;
            _xmpp.OnReadXml += XmppOnOnReadXml;
            _xmpp.OnWriteXml += XmppOnOnWriteXml;
            _xmpp.OnLogin += XmppOnOnLogin;
            _xmpp.OnClose += XmppOnOnClose;
            _xmpp.OnAuthError += XmppOnOnAuthError;
            _xmpp.OnBinded += XmppOnOnBinded;
            _xmpp.OnStreamError += XmppOnOnStreamError;
        }

        /// <summary>
        /// Maps stream errors in the standard XMPP streams namespace. conflict becomes
        /// LoginOtherPlace and system-shutdown becomes ServerClose; other errors are ignored. The
        /// child tag and namespace are trimmed and lower-cased before they are compared.
        /// </summary>
        private void XmppOnOnStreamError(object sender, Element element)
        {
            if (element.TagName.Trim() == "error")
            {
                if (element.FirstChild != null)
                {
                    if (element.FirstChild.TagName.Trim().ToLower() == "conflict")
                    {
                        if (element.FirstChild.Namespace.Trim().ToLower() == "urn:ietf:params:xml:ns:xmpp-streams")
                        {
                            this.OnLoginResult?.Invoke(UserLoginStatus.LoginOtherPlace);
                            return;
                        }
                    }
                    else if (element.FirstChild.TagName.Trim().ToLower() == "system-shutdown")
                    {
                        if (element.FirstChild.Namespace.Trim().ToLower() == "urn:ietf:params:xml:ns:xmpp-streams")
                        {
                            this.OnLoginResult?.Invoke(UserLoginStatus.ServerClose);
                            return;
                        }

                    }
                }
            }
        }

        private void XmppOnOnBinded(object sender)
        {
        }

        private void XmppOnOnXmppConnectionStateChanged(object sender, XmppConnectionState state)
        {
        }

        /// <summary>
        /// Auth failure, connection close and successful login each map directly to one
        /// UserLoginStatus.
        /// </summary>
        private void XmppOnOnAuthError(object sender, Element e)
        {
            this.OnLoginResult?.Invoke(UserLoginStatus.AuthError);
        }

        private void XmppOnOnClose(object sender)
        {
            this.OnLoginResult?.Invoke(UserLoginStatus.Close);
        }

        private void XmppOnOnLogin(object sender)
        {
            this.OnLoginResult?.Invoke(UserLoginStatus.LoginSuccess);
        }

        private void XmppOnOnWriteXml(object sender, string xml)
        {
        }

        private void XmppOnOnReadXml(object sender, string xml)
        {
        }

        /// <summary>
        /// Turns off automatic mechanism choice and forces SASL PLAIN.
        /// </summary>
        private void XmppOnOnSaslStart(object sender, SaslEventArgs args)
        {
            args.Auto = false;
            args.Mechanism = agsXMPP.protocol.sasl.Mechanism.GetMechanismName(MechanismType.PLAIN);
        }

        public void Login(string userName, string password)
        {
            CtorXmpp();
            // If the server address resolves to an empty string, ConnectServerError is raised.
            var hostAddress = HttpHelper.ConvertIpAddress(ServerAddress);
            if (string.IsNullOrEmpty(hostAddress))
            {
                OnLoginResult?.Invoke(UserLoginStatus.ConnectServerError);
            }

            _xmpp.Server = Server;
            _xmpp.ConnectServer = hostAddress;
            _xmpp.Port = Port;
            _xmpp.Username = userName;
            _xmpp.Password = password;
            _xmpp.Resource = Resource;
            // UserJid must be set before the routes are registered, because RoomJid is built from
            // its user part.
            _userJid = new Jid(userName, Server, Resource);

            // Routes are keyed on RoomJid, but the grabbers compare bare JIDs, so they catch
            // traffic from the whole room.
            this.RegistPresenceRoute(RoomJid);
            this.RegistMessageRoute(RoomJid);
           
            // The login outcome is reported later through OnLoginResult, from the connection's
            // handlers.
            _xmpp.Open();
        }


        public void Close()
        {
            _xmpp.Close();
        }


        /// <summary>
        /// Dispose only closes the connection, so, like Close, it needs Login to have run.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        /// <summary>
        /// These methods only raise events. They are how routes report room activity, and they do
        /// nothing when there are no subscribers.
        /// </summary>
        public void AddUser(string userName)
        {
            OnAddUser?.Invoke(userName);
        }

        public void RemoveUser(string userName)
        {
            OnRemoveUser?.Invoke(userName);
        }

        public void AddSelfUserCompleted()
        {
            OnAddUserCompleted?.Invoke();
        }

        public void ReceiveUpdateSubject(string subject)
        {
            OnUpdateSubject?.Invoke(subject);
        }

        public void ReceiveMessage(string sendId, string message, bool isPrivate)
        {
            OnMessage?.Invoke(sendId, message, isPrivate);
        }


        public void UnlockRoomSubmitPrivious()
        {
            this.OnUnlockCreateRoomPrivious?.Invoke();
        }
    }
}
