// Replacement for agsXMPP's XmppClientConnection (vendor build not served): a client XML stream over TCP with SASL, binding and session, no TLS.
using System;
using System.Diagnostics;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using agsXMPP.Collections;
using agsXMPP.protocol.client;
using agsXMPP.protocol.sasl;
using agsXMPP.sasl;
using agsXMPP.Xml;
using agsXMPP.Xml.Dom;

namespace agsXMPP
{
    public delegate void ObjectHandler(object sender);

    public delegate void XmlHandler(object sender, string xml);

    public delegate void ErrorHandler(object sender, Exception ex);

    public delegate void XmppElementHandler(object sender, Element e);

    public delegate void XmppConnectionStateHandler(object sender, XmppConnectionState state);

    public delegate void MessageHandler(object sender, Message msg);

    public delegate void PresenceHandler(object sender, Presence pres);

    public delegate void IqHandler(object sender, IQ iq);

    public class XmppClientConnection
    {
        private const string NS_STREAM = "http://etherx.jabber.org/streams";
        private const string NS_BIND = "urn:ietf:params:xml:ns:xmpp-bind";
        private const string NS_SESSION = "urn:ietf:params:xml:ns:xmpp-session";

        private readonly object _lock = new object();
        private Connection _connection;
        private XmppConnectionState _state = XmppConnectionState.Disconnected;

        public XmppClientConnection()
        {
            MessageGrabber = new MessageGrabber();
            PresenceGrabber = new PresenceGrabber();
        }

        #region properties

        public bool AutoAgents { get; set; } = true;

        /// <summary>Send the own presence once the session has started.</summary>
        public bool AutoPresence { get; set; } = true;

        /// <summary>Ask for the roster once the session has started.</summary>
        public bool AutoRoster { get; set; } = true;

        /// <summary>Kept for the callers; the address is ConnectServer, or Server when that is empty (no SRV lookup).</summary>
        public bool AutoResolveConnectServer { get; set; } = true;

        /// <summary>Seconds between whitespace keep-alives after login; 0 or less sends none.</summary>
        public int KeepAliveInterval { get; set; } = 120;

        /// <summary>The XMPP domain.</summary>
        public string Server { get; set; }

        /// <summary>The host or address the socket connects to.</summary>
        public string ConnectServer { get; set; }

        public int Port { get; set; } = 5222;

        public string Username { get; set; }

        public string Password { get; set; }

        public string Resource { get; set; } = "agsXMPP";

        /// <summary>Status text of the own presence.</summary>
        public string Status { get; set; }

        public ShowType Show { get; set; } = ShowType.NONE;

        public bool Authenticated { get; private set; }

        /// <summary>The full Jid the server bound.</summary>
        public Jid MyJID { get; private set; }

        public XmppConnectionState XmppConnectionState
        {
            get { return _state; }
        }

        public MessageGrabber MessageGrabber { get; private set; }

        public PresenceGrabber PresenceGrabber { get; private set; }

        #endregion

        #region events

        public event XmppConnectionStateHandler OnXmppConnectionStateChanged;
        public event SaslEventHandler OnSaslStart;
        public event ObjectHandler OnLogin;
        public event ObjectHandler OnClose;
        public event ObjectHandler OnBinded;
        public event XmppElementHandler OnAuthError;
        public event XmppElementHandler OnRegisterError;
        public event XmppElementHandler OnStreamError;
        public event ErrorHandler OnSocketError;
        public event XmlHandler OnReadXml;
        public event XmlHandler OnWriteXml;
        public event IqHandler OnIq;
        public event MessageHandler OnMessage;
        public event PresenceHandler OnPresence;

        #endregion

        /// <summary>Connects and logs in on a thread of its own; the events tell how it goes.</summary>
        public void Open()
        {
            Connection old;
            var connection = new Connection(this);
            lock (_lock)
            {
                old = _connection;
                _connection = connection;
            }
            old?.Drop();
            Authenticated = false;
            MyJID = null;
            var thread = new Thread(connection.Run) { IsBackground = true, Name = "agsXMPP " + Username };
            thread.Start();
        }

        /// <summary>Ends the stream and closes the socket.</summary>
        public void Close()
        {
            Connection c;
            lock (_lock)
            {
                c = _connection;
                _connection = null;
            }
            if (c == null)
            {
                return;
            }
            c.Write("</stream:stream>");
            c.Drop();
            Closed(c);
        }

        public void Send(Element e)
        {
            Send(e.ToString());
        }

        /// <summary>Writes the text to the stream; does nothing while there is no connection.</summary>
        public void Send(string xml)
        {
            _connection?.Write(xml);
        }

        /// <summary>Sends the own presence with Show and Status.</summary>
        public void SendMyPresence()
        {
            var pres = new Presence();
            pres.Show = Show;
            if (Status != null)
            {
                pres.Status = Status;
            }
            Send(pres);
        }

        #region internal

        private bool IsCurrent(Connection c)
        {
            return ReferenceEquals(_connection, c);
        }

        private void SetState(Connection c, XmppConnectionState state)
        {
            if (!IsCurrent(c) && state != XmppConnectionState.Disconnected)
            {
                return;
            }
            _state = state;
            OnXmppConnectionStateChanged?.Invoke(this, state);
        }

        private void Closed(Connection c)
        {
            if (!c.MarkClosed())
            {
                return;
            }
            lock (_lock)
            {
                if (ReferenceEquals(_connection, c))
                {
                    _connection = null;
                }
            }
            Authenticated = false;
            SetState(c, XmppConnectionState.Disconnected);
            OnClose?.Invoke(this);
        }

        private void StreamElement(Connection c, Element e, string xml)
        {
            if (!IsCurrent(c))
            {
                return;
            }
            OnReadXml?.Invoke(this, xml);
            if (e.Namespace == NS_STREAM)
            {
                if (e.TagName == "features")
                {
                    Features(c, e);
                }
                else if (e.TagName == "error")
                {
                    OnStreamError?.Invoke(this, e);
                }
                return;
            }
            if (e is Success)
            {
                Authenticated = true;
                SetState(c, XmppConnectionState.Authenticated);
                c.Restart();
                return;
            }
            if (e is Failure)
            {
                OnAuthError?.Invoke(this, e);
                Close();
                return;
            }
            if (e is Challenge)
            {
                c.Mechanism?.Parse(e);
                return;
            }
            var iq = e as IQ;
            if (iq != null && c.Internal(iq))
            {
                return;
            }
            var msg = e as Message;
            if (msg != null)
            {
                MessageGrabber.Handle(this, msg, msg.From);
                OnMessage?.Invoke(this, msg);
                return;
            }
            var pres = e as Presence;
            if (pres != null)
            {
                PresenceGrabber.Handle(this, pres, pres.From);
                OnPresence?.Invoke(this, pres);
                return;
            }
            if (iq != null)
            {
                OnIq?.Invoke(this, iq);
            }
        }

        private void Features(Connection c, Element features)
        {
            if (!Authenticated)
            {
                var offered = features.SelectSingleElement("mechanisms");
                var args = new SaslEventArgs();
                OnSaslStart?.Invoke(this, args);
                var name = args.Auto ? ChooseMechanism(offered) : args.Mechanism;
                var mechanism = SaslFactory.GetMechanism(name);
                if (mechanism == null)
                {
                    OnAuthError?.Invoke(this, new Failure());
                    Close();
                    return;
                }
                mechanism.Username = Username;
                mechanism.Password = Password;
                mechanism.Server = Server;
                c.Mechanism = mechanism;
                SetState(c, XmppConnectionState.Authenticating);
                mechanism.Init(this);
                return;
            }
            if (features.SelectSingleElement("bind", NS_BIND) != null)
            {
                c.SessionOffered = features.SelectSingleElement("session", NS_SESSION) != null;
                SetState(c, XmppConnectionState.Binding);
                var bind = new IQ(IqType.set);
                bind.GenerateId();
                var b = bind.AddChild(new Element("bind", null, NS_BIND));
                if (!string.IsNullOrEmpty(Resource))
                {
                    b.SetTag("resource", Resource);
                }
                c.Expect(bind.Id, Binded);
                Send(bind);
            }
        }

        private string ChooseMechanism(Element offered)
        {
            var names = offered?.SelectElements("mechanism");
            var plain = protocol.sasl.Mechanism.GetMechanismName(MechanismType.PLAIN);
            var anonymous = protocol.sasl.Mechanism.GetMechanismName(MechanismType.ANONYMOUS);
            if (names == null)
            {
                return plain;
            }
            foreach (var n in names)
            {
                if (n.Value == anonymous && string.IsNullOrEmpty(Username))
                {
                    return anonymous;
                }
            }
            return plain;
        }

        private void Binded(Connection c, IQ result)
        {
            if (result.Type != IqType.result)
            {
                OnAuthError?.Invoke(this, result);
                Close();
                return;
            }
            var jid = result.SelectSingleElement("bind")?.GetTag("jid");
            if (jid != null)
            {
                MyJID = new Jid(jid);
            }
            SetState(c, XmppConnectionState.Binded);
            OnBinded?.Invoke(this);
            if (c.SessionOffered)
            {
                SetState(c, XmppConnectionState.StartSession);
                var session = new IQ(IqType.set);
                session.GenerateId();
                session.AddChild(new Element("session", null, NS_SESSION));
                c.Expect(session.Id, SessionStarted);
                Send(session);
            }
            else
            {
                SessionStarted(c, null);
            }
        }

        private void SessionStarted(Connection c, IQ result)
        {
            SetState(c, XmppConnectionState.SessionStarted);
            OnLogin?.Invoke(this);
            if (AutoRoster)
            {
                var roster = new IQ(IqType.get);
                roster.GenerateId();
                roster.AddChild(new Element("query", null, "jabber:iq:roster"));
                c.Expect(roster.Id, (conn, r) => { });
                Send(roster);
            }
            if (AutoPresence)
            {
                SendMyPresence();
            }
            c.StartKeepAlive(KeepAliveInterval);
        }

        #endregion

        /// <summary>One socket and its stream; a new Open makes a new one.</summary>
        private class Connection
        {
            private readonly XmppClientConnection _owner;
            private readonly StreamParser _parser = new StreamParser();
            private readonly System.Collections.Generic.Dictionary<string, Action<Connection, IQ>> _expected =
                new System.Collections.Generic.Dictionary<string, Action<Connection, IQ>>();
            private readonly object _writeLock = new object();
            private TcpClient _client;
            private NetworkStream _stream;
            private Timer _keepAlive;
            private int _closed;
            private volatile bool _dropped;

            public Connection(XmppClientConnection owner)
            {
                _owner = owner;
                _parser.OnStreamElement += (e, xml) =>
                {
                    try
                    {
                        _owner.StreamElement(this, e, xml);
                    }
                    catch (Exception ex)
                    {
                        // A fault in a caller's handler does not end the stream.
                        Trace.TraceError("agsXMPP: handler of " + e.TagName + " failed: " + ex);
                    }
                };
                _parser.OnStreamEnd += () => Drop();
            }

            public agsXMPP.sasl.Mechanism Mechanism { get; set; }

            public bool SessionOffered { get; set; }

            public void Run()
            {
                try
                {
                    _owner.SetState(this, XmppConnectionState.Connecting);
                    var host = string.IsNullOrEmpty(_owner.ConnectServer) ? _owner.Server : _owner.ConnectServer;
                    _client = new TcpClient();
                    _client.Connect(host, _owner.Port);
                    _stream = _client.GetStream();
                    if (_dropped)
                    {
                        _client.Close();
                        return;
                    }
                    _owner.SetState(this, XmppConnectionState.Connected);
                    Header();
                    var buffer = new byte[8192];
                    while (!_dropped)
                    {
                        var n = _stream.Read(buffer, 0, buffer.Length);
                        if (n <= 0)
                        {
                            break;
                        }
                        _parser.Push(buffer, n);
                    }
                }
                catch (Exception ex)
                {
                    if (!_dropped && _owner.IsCurrent(this))
                    {
                        _owner.OnSocketError?.Invoke(_owner, ex);
                    }
                }
                Drop();
                if (_owner.IsCurrent(this))
                {
                    _owner.Closed(this);
                }
            }

            /// <summary>Starts a new stream on the same socket, as after SASL success.</summary>
            public void Restart()
            {
                _parser.Reset();
                Header();
            }

            private void Header()
            {
                Write("<?xml version='1.0'?><stream:stream to='" + _owner.Server +
                      "' xmlns='jabber:client' xmlns:stream='" + NS_STREAM + "' version='1.0'>");
            }

            public void Expect(string id, Action<Connection, IQ> handler)
            {
                lock (_expected)
                {
                    _expected[id] = handler;
                }
            }

            /// <summary>Hands a reply to an IQ the connection sent itself; false for any other IQ.</summary>
            public bool Internal(IQ iq)
            {
                if (iq.Id == null || (iq.Type != IqType.result && iq.Type != IqType.error))
                {
                    return false;
                }
                Action<Connection, IQ> handler;
                lock (_expected)
                {
                    if (!_expected.TryGetValue(iq.Id, out handler))
                    {
                        return false;
                    }
                    _expected.Remove(iq.Id);
                }
                handler(this, iq);
                return true;
            }

            public void StartKeepAlive(int seconds)
            {
                if (seconds > 0)
                {
                    _keepAlive = new Timer(s => Write(" "), null, seconds * 1000, seconds * 1000);
                }
            }

            public void Write(string xml)
            {
                var stream = _stream;
                if (stream == null || _dropped)
                {
                    return;
                }
                var bytes = Encoding.UTF8.GetBytes(xml);
                try
                {
                    lock (_writeLock)
                    {
                        stream.Write(bytes, 0, bytes.Length);
                    }
                }
                catch (Exception)
                {
                    Drop();
                    return;
                }
                if (xml != " ")
                {
                    _owner.OnWriteXml?.Invoke(_owner, xml);
                }
            }

            /// <summary>Closes the socket; the reader ends.</summary>
            public void Drop()
            {
                _dropped = true;
                _keepAlive?.Dispose();
                try
                {
                    _client?.Client?.Shutdown(SocketShutdown.Both);
                }
                catch (Exception)
                {
                }
                _client?.Close();
            }

            /// <summary>True the first time only.</summary>
            public bool MarkClosed()
            {
                return Interlocked.Exchange(ref _closed, 1) == 0;
            }
        }
    }
}
