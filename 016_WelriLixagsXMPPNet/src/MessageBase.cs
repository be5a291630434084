/*
 * Wraps one XmppClientConnection in a set of queues and looping worker threads. Outgoing messages
 * and IQs are queued and sent by worker tasks, and each sent item is added to a pending list with
 * a running stopwatch. Incoming receipt or reply IQs mark the matching pending entry as received.
 * Two checker loops move finished or timed-out entries into result queues, and dedicated threads
 * feed those results to virtual hooks such as MessageReceipt and IqReceiveMessage. Incoming
 * messages, presences and notices reach their own virtual hooks the same way, while connection,
 * SASL and error events become OnUserLoginResult statuses.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using agsXMPP;
using WelriLix.Common;
using agsXMPP.Factory;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;
using WelriLix.agsXMPPNet.EventArg;
using agsXMPP.protocol.iq.receipt;
using agsXMPP.protocol.iq.notice;
using Base = agsXMPP.protocol.Base;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using agsXMPP.sasl;
using WelriLix.agsXMPPNet.MessengerPlain;
using AgsXmpp.protocol.extensions.revoke;

namespace WelriLix.agsXMPPNet
{
    public class MessageBase
    {
        /// <summary>
        /// Created in Init, after the worker threads are already running; the send loops only touch
        /// it after something has been queued.
        /// </summary>
        protected XmppClientConnection xmpp;

        /// <summary>
        /// Milliseconds a tracked message may wait for its receipt before it is reported as
        /// TimeOut. The checker reads it on every pass, so a change also applies to messages
        /// already pending.
        /// </summary>
        private int timeoutSendMessage = 5000;
        /// <summary>
        /// 发送超时时间
        /// </summary>
        private int timeoutSendIq = 5000;

        /// <summary>
        /// Starts true from the constructor, so incoming messages pile up in queueReceiveMessage
        /// until a caller sets IsPauseReadMessage to false. Only the message-receive loop honours
        /// it; IQs, presences, notices and receipts keep flowing.
        /// </summary>
        private bool isPauseReadMessage;

        /// <summary>
        /// Raw IQs from the connection, drained by the IQ handling thread.
        /// </summary>
        private ConcurrentQueue<IQ> queueReceiveIq;

        /// <summary>
        /// Raw incoming messages, drained only while reading is not paused.
        /// </summary>
        private ConcurrentQueue<Message> queueReceiveMessage;
        /// <summary>
        /// Outgoing IQs waiting for the send task to assign ids and send them.
        /// </summary>
        ConcurrentQueue<IqObject> queueIq;
        ConcurrentQueue<MessageObject> queueMessage;
        ConcurrentQueue<Presence> queuePresence;

        /// <summary>
        /// Messages already sent and waiting for a receipt, guarded by messageTimeOutObject.
        /// ReceiveReqIq marks entries here and CheckMessageTimeOut removes them.
        /// </summary>
        List<MessageObject> lstMessage;
        /// <summary>
        /// IQs already sent and waiting for a reply, guarded by iqTimeOutObject, with the same
        /// mark-then-remove lifecycle.
        /// </summary>
        List<IqObject> lstIq;

        /// <summary>
        /// Finished results waiting for their delivery thread to call the matching virtual hook.
        /// </summary>
        ConcurrentQueue<IqReqEventArgs> queueIqReqReceiveArg;
        ConcurrentQueue<MessageReceiptEventArgs> queueMessageReceiptArg;
        ConcurrentQueue<IqNoticeReceiveEventArgs> queueNoticeArg;

        public MessageBase()
        {
            // The pause is set before any thread starts, so no message reaches MessageReceive
            // until someone explicitly unpauses.
            this.isPauseReadMessage = true;
            // Threads start before Init creates xmpp. This works because every use of xmpp in the
            // loops follows a dequeue, and nothing is queued before construction finishes.
            InitThread();
            Init();
        }

        public XmppClientConnection Xmpp
        {
            get { return xmpp; }
        }

        public bool IsPauseReadMessage
        {
            get
            {
                return isPauseReadMessage;
            }

            set
            {
                isPauseReadMessage = value;
            }
        }
        public int TimeoutSendIq
        {
            get
            {
                return timeoutSendIq;
            }

            set
            {
                timeoutSendIq = value;
            }
        }

        public int TimeoutSendMessage
        {
            get
            {
                return timeoutSendMessage;
            }

            set
            {
                timeoutSendMessage = value;
            }
        }

        /// <summary>
        /// Queues and lists must exist before the loops that read them start. The two lock objects
        /// are created inside the last two calls, still before the constructor returns and so
        /// before any send or reply can lock them.
        /// </summary>
        private void InitThread()
        {
            queuePresence = new ConcurrentQueue<Presence>();
            queueReceiveIq = new ConcurrentQueue<IQ>();
            queueReceiveMessage = new ConcurrentQueue<Message>();
            queueNoticeArg = new ConcurrentQueue<IqNoticeReceiveEventArgs>();
            queueMessage = new ConcurrentQueue<MessageObject>();
            queueIqReqReceiveArg = new ConcurrentQueue<IqReqEventArgs>();
            queueMessageReceiptArg = new ConcurrentQueue<MessageReceiptEventArgs>();
            queueIq = new ConcurrentQueue<IqObject>();
            lstIq = new List<IqObject>();
            lstMessage = new List<MessageObject>();
            CreateIqReceiveHandelThread();
            CreateIqReceiveThread();
            CreateMessageReceiptThread();
            CreateMessageReceiveHandelThread();
            CreateNoticeThread();
            CreateSendIqThread();
            CreateSendMessageThread();

            CreatePresenceReceiveThread();

            CreateCheckMessageTimeOutThread();
            CreateCheckIqTimeOutThread();
        }
        private void CreatePresenceReceiveThread()
        {
            // Sleeps 10 ms after every pass, even after handling a presence, so at most about 100
            // presences per second reach PresenceReceive.
            Task.Factory.StartNew(() =>
            {
                Presence presence = null;
                while (true)
                {
                    if (queuePresence.TryDequeue(out presence))
                    {
                        this.PresenceReceive(presence);
                    }
                    Thread.Sleep(10);
                }
            }, TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// 出席消息
        /// </summary>
        /// <param name="presence"></param>
        protected virtual void PresenceReceive(Presence presence)
        {
        }

        /// <summary>
        /// 创建Iq接收线程
        /// </summary>
        private void CreateIqReceiveThread()
        {
            // Delivers IQ results that CheckIqTimeOut has queued: 5 ms pause after each item, 50
            // ms when the queue is empty.
            new Thread(() =>
            {
                IqReqEventArgs iqReqEventArgs = null;
                while (true)
                {
                    if (queueIqReqReceiveArg.TryDequeue(out iqReqEventArgs))
                    {
                        this.IqReceiveMessage(iqReqEventArgs);
                        Thread.Sleep(5);
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            })
            {
                IsBackground = true
            }.Start();
        }
        /// <summary>
        /// 接收到服务器返回的Iq消息
        /// </summary>
        /// <param name="arg"></param>
        public virtual void IqReceiveMessage(IqReqEventArgs arg)
        {
        }
        /// <summary>
        /// 创建消息回执接消息线程
        /// </summary>
        private void CreateMessageReceiptThread()
        {
            new Thread(() =>
            {
                MessageReceiptEventArgs msgReceipt = null;
                while (true)
                {
                    if (queueMessageReceiptArg.TryDequeue(out msgReceipt))
                    {
                        // The catch keeps a throwing MessageReceipt override from ending this
                        // loop; the error is logged and the next receipt is processed.
                        try
                        {
                            this.MessageReceipt(msgReceipt);
                        }
                        catch (Exception ex)
                        {
                            LogHelper.WriteLog("消息回执处理出错", ex);
                        }

                        Thread.Sleep(2);
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            })
            {
                IsBackground = true
            }.Start();
        }
        /// <summary>
        /// 某消息的回执
        /// </summary>
        /// <param name="arg"></param>
        public virtual void MessageReceipt(MessageReceiptEventArgs arg)
        {
        }
        /// <summary>
        /// 创建通知推送接收线程
        /// </summary>
        private void CreateNoticeThread()
        {
            // Delivers orgUpdate notices queued by OnIqNotice, paced like the IQ result thread.
            new Thread(() =>
            {
                IqNoticeReceiveEventArgs iqNoticeEventArgs = null;
                while (true)
                {
                    if (queueNoticeArg.TryDequeue(out iqNoticeEventArgs))
                    {
                        this.NoticeReceive(iqNoticeEventArgs);
                        Thread.Sleep(5);
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            })
            {
                IsBackground = true
            }.Start();
        }
        /// <summary>
        /// 通知推送接收
        /// </summary>
        /// <param name="arg"></param>
        public virtual void NoticeReceive(IqNoticeReceiveEventArgs arg)
        {
        }
        /// <summary>
        /// Lock for lstIq, shared by the send task, ReceiveReqIq and the checker.
        /// </summary>
        private object iqTimeOutObject;

        private void CreateCheckIqTimeOutThread()
        {
            iqTimeOutObject = new object();
            Task.Factory.StartNew(CheckIqTimeOut, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Polls lstIq roughly every 5 ms. Each entry that has a reply or has exceeded
        /// timeoutSendIq is stopped, removed and turned into an IqReqEventArgs for the IQ delivery
        /// thread.
        /// </summary>
        private void CheckIqTimeOut()
        {
            while (true)
            {
                Thread.Sleep(5);
                List<IqObject> iqitems = null;
                lock (iqTimeOutObject)
                {
                    // Copying under the lock lets the loop iterate while other threads add or
                    // remove entries; anything added later is seen on the next pass.
                    iqitems = lstIq.ToList();
                }

                if (!iqitems.Any())
                {
                    Thread.Sleep(50);
                }
                else
                {
                    foreach (IqObject item in iqitems)
                    {
                        if (item == null)
                        {
                            Console.WriteLine("iqitems值为空:" + iqitems.Count);
                            continue;
                        }
                        IqReceiveStatus status;
                        if (!item.IsReceive)
                        {
                            // Example: with the default 5000, an unanswered IQ at 4990 ms elapsed
                            // is skipped and rechecked; at 5003 ms it is reported as TimeOut.
                            if (!item.IsTimeOut(this.timeoutSendIq))
                            {
                                continue;
                            }

                            status = IqReceiveStatus.TimeOut;
                            LogHelper.WriteLog(this.GetType(), "#276#iq消息失败或者超时：" + item.IqMessage);
                        }
                        else
                        {
                            // A received entry carries the Status that ReceiveReqIq set, Success
                            // or Fail.
                            status = item.Status;
                        }
                        // Removing the entry means a reply arriving afterwards finds nothing in
                        // ReceiveReqIq and is only logged.
                        item.Stop();
                        lock (iqTimeOutObject)
                        {
                            lstIq.Remove(item);
                        }
                        // The reply's Req element, held in ReceiveState, becomes UserState, and
                        // the caller's original state becomes SrcUserState.
                        IqReqEventArgs arg = new IqReqEventArgs()
                        {
                            ReceiveStatus = status,
                            Type = item.Type,
                            UserState = item.ReceiveState,
                            SrcUserState = item.UserState,
                            IqId = item.IqId
                        };

                        OnIqReqReceived(arg);
                        Thread.Sleep(1);
                    }
                }
            }
        }

        private void CreateSendIqThread()
        {
            // Sends queued IQs one every 10 ms at most, so no more than about 100 per second.
            Task task = new Task(() =>
             {
                 while (true)
                 {
                     IqObject iq = null;
                     if (queueIq.TryDequeue(out iq))
                     {
                         if (iq != null)
                         {
                             // The reply's IQ Id is matched against IqId in ReceiveReqIq.
                             iq.IqId = iq.IqMessage.Id;
                             // Registered as pending before sending, so a reply that arrives at
                             // once already finds its entry.
                             this.SendIqMessageCallBack(iq);
                             xmpp.Send(iq.IqMessage);
                         }
                     }
                     Thread.Sleep(10);
                 }
             }, TaskCreationOptions.LongRunning);
            task.Start();
        }
        /// <summary>
        /// Start resets IsReceive and restarts the stopwatch that the timeout check measures.
        /// </summary>
        private void SendIqMessageCallBack(IqObject iq)
        {
            iq.Start();
            lock (iqTimeOutObject)
            {
                lstIq.Add(iq);
            }
        }
        /// <summary>
        /// One tracked IQ: the request, the caller's context, and the reply outcome filled in by
        /// ReceiveReqIq.
        /// </summary>
        private class IqObject : TimeOutObject
        {
            public IQ IqMessage { get; set; }
            public IqReqReturnType Type { get; set; }
            /// <summary>
            /// Caller context, handed back as SrcUserState in the result event.
            /// </summary>
            public object UserState { get; set; }
            /// <summary>
            /// IQ的ID
            /// </summary>
            public string IqId { get; set; }

            /// <summary>
            /// Set by ReceiveReqIq; only read once IsReceive is true.
            /// </summary>
            public IqReceiveStatus Status { get; set; }
            /// <summary>
            /// 返回结果对象
            /// </summary>
            public object ReceiveState { get; set; }
        }

        #region 消息处理
        /// <summary>
        /// 检测消息超时发送
        /// </summary>
        private object messageTimeOutObject;
        /// <summary>
        /// 创建检测消息超时的线程
        /// </summary>
        private void CreateCheckMessageTimeOutThread()
        {
            messageTimeOutObject = new object();
            Task.Factory.StartNew(CheckMessageTimeOut, TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// 检测消息超时的线程
        /// </summary>
        private void CheckMessageTimeOut()
        {
            while (true)
            {
                Thread.Sleep(5);
                List<MessageObject> items = null;
                lock (messageTimeOutObject)
                {
                    items = lstMessage.ToList();
                }

                if (!items.Any())
                {
                    Thread.Sleep(50);
                }
                else
                {
                    foreach (MessageObject item in items)
                    {
                        if (item == null)
                        {
                            continue;
                        }
                        // A received message keeps the Success status that ReceiveReqIq gave it;
                        // only unanswered ones are changed here.
                        if (!item.IsReceive)
                        {
                            if (!item.IsTimeOut(this.timeoutSendMessage))
                            {
                                continue;
                            }
                            item.SendStatus = MessageSendStatus.TimeOut;
                            LogHelper.WriteLog(this.GetType(), "消息失败或者超时：" + item.Message);
                        }
                        item.Stop();
                        lock (messageTimeOutObject)
                        {
                            lstMessage.Remove(item);
                        }
                        OnMessageReceived(item);
                        Thread.Sleep(1);
                    }
                }
            }
        }
        /// <summary>
        /// 创建消息发送队列线程
        /// </summary>
        private void CreateSendMessageThread()
        {
            // Takes queued messages, registers them for receipt tracking, then sends: 5 ms pause
            // after a send, 50 ms when the queue is empty.
            Task.Factory.StartNew(() =>
             {
                 while (true)
                 {
                     MessageObject msgObj = null;
                     if (queueMessage.TryDequeue(out msgObj))
                     {
                         if (msgObj != null)
                         {
                             Message message = msgObj.Message;
                             // Receipts are matched on this id in ReceiveReqIq.
                             msgObj.MsgId = message.Id;
                             // Messages to the user "admin" are sent but never tracked, so they
                             // produce no receipt event and no timeout.
                             if (message.To.User != "admin")
                             {
                                 this.SendMessageCallBack(msgObj);
                             }
                             xmpp.Send(message);
                             Thread.Sleep(5);
                         }
                     }
                     else
                     {
                         Thread.Sleep(50);
                     }
                 }
             }, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 把发送成功的消息放入检测超时发送队列
        /// </summary>
        /// <param name="message"></param>
        private void SendMessageCallBack(MessageObject message)
        {
            message.Start();
            lock (messageTimeOutObject)
            {
                lstMessage.Add(message);
            }
        }

        /// <summary>
        /// 把消息的发送结果放入回执队列
        /// </summary>
        /// <param name="obj"></param>
        private void OnMessageReceived(MessageObject obj)
        {
            if (obj == null)
            {
                return;
            }
            // UserState carries the receipt's SendTime, which stays null unless a receipt matched
            // the message; the caller's state goes out as SrcUserState.
            MessageReceiptEventArgs arg = new MessageReceiptEventArgs()
            {
                MsgId = obj.MsgId,
                SendStatus = obj.SendStatus,
                SrcUserState = obj.UserState,
                UserState = obj.SendTime
            };
            // Queued rather than raised here, so MessageReceipt runs on the receipt thread and not
            // on the checker loop.
            this.queueMessageReceiptArg.Enqueue(arg);
        }


        /// <summary>
        /// One tracked outgoing message; SendStatus and SendTime are filled in from its receipt or
        /// by the timeout check.
        /// </summary>
        public class MessageObject : TimeOutObject
        {
            /// <summary>
            /// 发送消息的对象
            /// </summary>
            public Message Message { get; set; }
            /// <summary>
            /// 消息Id
            /// </summary>
            public string MsgId { get; set; }
            /// <summary>
            /// 消息发送状态
            /// </summary>
            public MessageSendStatus SendStatus { get; set; }
            /// <summary>
            /// 发送时间
            /// </summary>
            public string SendTime { get; set; }

            public object UserState { get; set; }
        }
        /// <summary>
        /// Stopwatch-based wait tracker. The constructor does not start the stopwatch, so IsTimeOut
        /// stays false until Start is called.
        /// </summary>
        public class TimeOutObject
        {
            /// <summary>
            /// 发送状态
            /// </summary>
            private bool isReceive;
            /// <summary>
            /// 发送时间
            /// </summary>
            private Stopwatch timeStop;
            public TimeOutObject()
            {
                timeStop = new Stopwatch();
                isReceive = false;
            }

            public void Start()
            {
                isReceive = false;
                timeStop.Restart();
            }
            /// <summary>
            /// 是否已经接收
            /// </summary>
            public bool IsReceive
            {
                get
                {
                    return isReceive;
                }
                set
                {
                    isReceive = value;
                }
            }

            public bool IsTimeOut(int timeOut)
            {
                // Strictly greater: with timeOut 5000, exactly 5000.0 ms elapsed is not yet a
                // timeout.
                return this.timeStop.Elapsed.TotalMilliseconds > timeOut;
            }

            /// <summary>
            /// Freezes elapsed time; later IsTimeOut calls compare against the frozen value.
            /// </summary>
            public void Stop()
            {
                if (timeStop.IsRunning)
                {
                    timeStop.Stop();
                }
            }
        }
        #endregion


        /// <summary>
        /// Runs once before the first instance. The registrations are process-wide, so every
        /// connection can resolve the custom mechanism and element types.
        /// </summary>
        static MessageBase()
        {
            RegistMessengerMechanism();
            RegistIQ();
        }

        /// <summary>
        /// 初始化XmppClient
        /// </summary>
        private void Init()
        {
            xmpp = new XmppClientConnection();
            //自动接受状态 否：联系人显示“待批准”，不允许登录
            xmpp.AutoAgents = false;
            //自动接受出席状态 否：客户端不能发出在线订阅
            xmpp.AutoPresence = false;
            //自动接受好友 是
            xmpp.AutoRoster = true;
            //自动从服务器获得链接 是:客户端以服务器为中转站,延时严重,龟速
            xmpp.AutoResolveConnectServer = true;
            //资源 客户端以什么类型登录
            xmpp.Resource = "Msg_PC";
            // Incoming stanzas are only queued by these handlers; all processing happens on the
            // worker threads started earlier.
            xmpp.OnIq += xmpp_OnIq;
            xmpp.OnMessage += xmpp_OnMessage;
            xmpp.OnPresence += xmpp_OnPresence;
            xmpp.OnXmppConnectionStateChanged += XmppOnOnXmppConnectionStateChanged;

            xmpp.OnSaslStart += xmpp_OnSaslStart;
            xmpp.OnLogin += xmpp_OnLogin;
            xmpp.OnClose += xmpp_OnClose;

            xmpp.OnRegisterError += xmpp_OnRegisterError;
            xmpp.OnAuthError += xmpp_OnAuthError;

            xmpp.OnSocketError += xmpp_OnSocketError;

            xmpp.OnStreamError += xmpp_OnStreamError;
        }


        /// <summary>
        /// This name must equal the string assigned in xmpp_OnSaslStart, or the custom mechanism
        /// will not be found.
        /// </summary>
        private static void RegistMessengerMechanism()
        {
            SaslFactory.AddMechanism("MessengerPlainMechanism",
                typeof(MessengerPlainMechanism));
        }
        private static void RegistIQ()
        {
            // ElementFactory maps a tag and namespace pair to a class, so parsed "req" and
            // "unmark" elements in these namespaces arrive as these types.
            ElementFactory.AddElementType("req", "com:jalneza:getrel", typeof(iq.UserOrgRelation));
            ElementFactory.AddElementType("req", "com:jalneza:chathistory", typeof(WelriLix.agsXMPPNet.iq.chatHistory.ChatHistory));
            ElementFactory.AddElementType("unmark", "com:jalneza:chathistory", typeof(AgsXmpp.protocol.extensions.revoke.Revoke));
        }

        /// <summary>
        /// 服务器发送错误信息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="element"></param>
        private void xmpp_OnStreamError(object sender, Element element)
        {
            // Only "error" stream errors with a child are examined. A conflict or system-shutdown
            // in the streams namespace maps to a login status; any other stream error produces no
            // login result.
            if (element.TagName.Trim() == "error"
                && element.FirstChild != null)
            {
                //用户正常登录，服务器返回error ,登录账户与其他账户或地址重复
                if (element.FirstChild.TagName.Trim().ToLower() == "conflict")
                {
                    if (element.FirstChild.Namespace.Trim().ToLower() == "urn:ietf:params:xml:ns:xmpp-streams")
                    {
                        OnUserLoginResult(UserLoginStatus.LoginOtherPlace);
                    }
                }
                else
                    if (element.FirstChild.TagName.Trim().ToLower() == "system-shutdown")
                {
                    if (element.FirstChild.Namespace.Trim().ToLower() == "urn:ietf:params:xml:ns:xmpp-streams")
                    {
                        //网关关闭，通知用户在线，不能退出程序
                        //用户下线
                        OnUserLoginResult(UserLoginStatus.ServerClose);
                    }
                }
            }
        }
        /// <summary>
        /// 套接字出现错误，中断登录
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="exception"></param>
        private void xmpp_OnSocketError(object sender, Exception exception)
        {
            LogHelper.SaveLogInfo(GetType(), "#64，SocketError：" + exception.Message + ", type=" + exception.GetType() + " , " + exception.ToString(), LogHelper.LogLevel.Error);
            // Every socket error, whatever its cause, is reported as ConnectServerError after
            // logging.
            OnUserLoginResult(UserLoginStatus.ConnectServerError);
        }
        /// <summary>
        /// 验证失败 1002
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="element"></param>
        private void xmpp_OnAuthError(object sender, Element element)
        {
            LogHelper.SaveLogInfo(GetType(), "#69，认证失败：" + element.ToString(), LogHelper.LogLevel.Error);
            LoginLimit limit = new LoginLimit();
            // May be null when the element is not a Failure with a msg attribute; subclasses
            // receive that null as the param.
            LoginAuthErrorInfo loginAuthErrorInfo = limit.GetLoginAuthErrorInfo(element);
            OnUserLoginResult(UserLoginStatus.AuthError, loginAuthErrorInfo);
        }
        /// <summary>
        /// 验证用户名或密码失败 1004
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="element"></param>
        private void xmpp_OnRegisterError(object sender, Element element)
        {
            // Reported as AuthError with no detail object.
            OnUserLoginResult(UserLoginStatus.AuthError);
        }
        /// <summary>
        /// 连接关闭
        /// </summary>
        /// <param name="sender"></param>
        private void xmpp_OnClose(object sender)
        {
            // The param here is the username of the closed connection.
            OnUserLoginResult(UserLoginStatus.Close, xmpp.Username);
        }

        /// <summary>
        /// 登录成功
        /// </summary>
        /// <param name="sender"></param>
        private void xmpp_OnLogin(object sender)
        {
            OnUserLoginResult(UserLoginStatus.LoginSuccess, xmpp.Username);
        }
        /// <summary>
        /// SASL开始：1001，此时，尚未登录IMX，即Logined=false之前。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private void xmpp_OnSaslStart(object sender, SaslEventArgs args)
        {
            // Auto is turned off so the library uses the mechanism chosen here: ANONYMOUS while
            // _isFirstLogin is true, otherwise the custom plain mechanism registered by the static
            // constructor.
            args.Auto = false;
            if (this._isFirstLogin)
            {
                args.Mechanism = agsXMPP.protocol.sasl.Mechanism.GetMechanismName(agsXMPP.protocol.sasl.MechanismType.ANONYMOUS);
            }
            else
            {
                args.Mechanism = "MessengerPlainMechanism";
            }
            LogHelper.SaveLogInfo(GetType(), "#92，SASL认证：" + args.ToString(), LogHelper.LogLevel.Error);
        }
        protected virtual void OnUserLoginResult(UserLoginStatus status)
        {
            // Forwards with a null param, for statuses that carry no extra data.
            OnUserLoginResult(status, null);
        }
        /// <summary>
        /// Subclass hook for every connection outcome. param is the username for Close and
        /// LoginSuccess, a LoginAuthErrorInfo or null for an auth error, and null otherwise.
        /// </summary>
        protected virtual void OnUserLoginResult(UserLoginStatus status, object param)
        {

        }

        /// <summary>
        /// Within this class, only xmpp_OnSaslStart reads it, to pick the SASL mechanism.
        /// </summary>
        protected internal bool _isFirstLogin;

        /// <summary>
        /// 连接状态：连接失败、连接成功、开始连接
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="state"></param>
        protected virtual void XmppOnOnXmppConnectionStateChanged(object sender, XmppConnectionState state)
        {
            LogHelper.SaveLogInfo(GetType(), "#99，XMPP连接状态变更：" + state, LogHelper.LogLevel.Error);
        }

        /// <summary>
        /// 出席消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="pres"></param>
        private void xmpp_OnPresence(object sender, Presence pres)
        {
            queuePresence.Enqueue(pres);
        }
        /// <summary>
        /// 消息接收
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="msg"></param>
        private void xmpp_OnMessage(object sender, Message msg)
        {
            queueReceiveMessage.Enqueue(msg);
        }
        /// <summary>
        /// 接收IQ从服务器发送的消息
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="iq"></param>
        private void xmpp_OnIq(object sender, IQ iq)
        {
            if (iq.Type == IqType.error)
            {
                // Error IQs are logged and still queued, but HandelIqMessage ignores them, so a
                // tracked IQ that gets an error reply ends as TimeOut.
                LogHelper.SaveLogInfo(GetType(), "#114#" + iq.ToString(), LogHelper.LogLevel.Error);
            }
            queueReceiveIq.Enqueue(iq);
        }
        /// <summary>
        /// 发送IQ消息,并接收回调。
        /// </summary>
        /// <param name="iqMessage"></param>
        protected void SendIqMessage(IQ iqMessage, IqReqReturnType type, object userState = null)
        {
            // Only queued here; the send task assigns IqId, starts tracking and sends.
            queueIq.Enqueue(new IqObject()
            {
                IqMessage = iqMessage,
                Type = type,
                UserState = userState
            });
        }

        private void CreateIqReceiveHandelThread()
        {
            new Thread(() =>
            {
                while (true)
                {
                    IQ iqMsg;
                    if (queueReceiveIq.TryDequeue(out iqMsg))
                    {
                        // Each IQ is delayed 10 ms before handling.
                        Thread.Sleep(10);
                        this.HandelIqMessage(iqMsg);
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            })
            {
                IsBackground = true
            }.Start();
        }
        /// <summary>
        /// 处理Iq消息
        /// </summary>
        /// <param name="iqMsg"></param>
        private void HandelIqMessage(IQ iqMsg)
        {
            if (iqMsg == null)
                return;
            // Only result IQs are processed, each checked first for a notice and then for a Req
            // element.
            if (iqMsg.Type == IqType.result)
            {
                ///IQ响应(推送消息)

                ReceiveNoticeIq(iqMsg.Notice);
                ReceiveReqIq(iqMsg);
            }
            else
            {
                LogHelper.SaveLogInfo(GetType(), "#467##IQ=Error: " + iqMsg, LogHelper.LogLevel.Error);
            }
        }
        /// <summary>
        /// 接收IQ:notice
        /// </summary>
        /// <param name="node"></param>
        private void ReceiveNoticeIq(Element node)
        {
            if (node == null)
            {
                return;
            }
            // The as cast yields null for any other element type, and the method then returns.
            var notice = node as Notice;
            try
            {
                if (notice == null)
                {
                    return;
                }

                // Only "orgUpdate" produces an event; other notice types are ignored.
                switch (notice.Type)
                {
                    case "orgUpdate":
                        OnIqNotice(IqNoticeType.OrgUpdate);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(this.GetType(), "#580#ReceiveNoticeIq: " + ex.ToString());
            }
        }
        /// <summary>
        /// 接收Req标签信息
        /// </summary>
        /// <param name="iq"></param>
        private void ReceiveReqIq(IQ iq)
        {
            // An IQ with no Req matches nothing, so its tracked request, if any, later times out.
            if (iq.Req == null)
            {
                return;
            }
            // A Req of type Receipt confirms a sent message; any other Req is treated as the reply
            // to a tracked IQ.
            Receipt receipt = iq.Req as Receipt;
            if (receipt != null)
            {
                lock (messageTimeOutObject)
                {
                    // No match means the message already timed out or was never tracked, as with
                    // messages to "admin".
                    MessageObject msgObj = lstMessage.FirstOrDefault(m => m.MsgId == receipt.Id);
                    if (msgObj != null)
                    {
                        msgObj.SendTime = receipt.SendTime;
                        msgObj.SendStatus = MessageSendStatus.Success;
                        msgObj.IsReceive = true;
                    }
                    else
                    {
                        LogHelper.WriteLog(this.GetType(), "超时后出现的回执:" + receipt);
                    }
                }
            }
            else
            {
                lock (iqTimeOutObject)
                {
                    // Matched by the reply's IQ Id against the Id copied in the send task.
                    IqObject iqObj = lstIq.FirstOrDefault(m => m.IqId == iq.Id);
                    if (iqObj == null)
                    {
                        LogHelper.WriteLog(this.GetType(), "#626#超时后出现的iq消息返回:" + iq.ToString());
                        return;
                    }
                    else if (iq.Req == null)
                    {
                        iqObj.Status = IqReceiveStatus.Fail;
                        LogHelper.WriteLog(this.GetType(), "#633#iq处理失败：" + iq.ToString());
                    }
                    else
                    {
                        iqObj.ReceiveState = iq.Req;
                        iqObj.Status = IqReceiveStatus.Success;
                    }
                    // The checker sees this on its next pass and reports the IQ with the stored
                    // Status.
                    iqObj.IsReceive = true;
                }
            }
        }

        #region Iq回调
        private void OnIqReqReceived(IqReqEventArgs arg)
        {
            this.queueIqReqReceiveArg.Enqueue(arg);
        }

        private void OnIqNotice(IqNoticeType noticeType)
        {
            IqNoticeReceiveEventArgs arg = new IqNoticeReceiveEventArgs()
            {
                NoticeType = noticeType,
                UserState = null,
            };
            this.queueNoticeArg.Enqueue(arg);
        }
        #endregion
        /// <summary>
        /// 启动消息接收线程
        /// </summary>
        private void CreateMessageReceiveHandelThread()
        {
            new Thread(() =>
            {
                Message msg;
                while (true)
                {
                    // The pause is checked before dequeuing, so while paused, messages stay queued
                    // in order.
                    if (this.isPauseReadMessage)
                    {
                        Thread.Sleep(50);
                    }
                    else if (queueReceiveMessage.TryDequeue(out msg))
                    {
                        this.MessageReceive(msg);
                        Thread.Sleep(5);
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            })
            {
                IsBackground = true
            }.Start();
        }

        /// <summary>
        /// 接收标准的消息
        /// </summary>
        /// <param name="msg"></param>
        public virtual void MessageReceive(Message msg)
        {

        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="userState"></param>
        protected void SendMessage(Message msg, object userState)
        {
            // Only queued here; the send task assigns MsgId from the Message Id and decides
            // whether to track it.
            MessageObject msgObj = new MessageObject()
            {
                Message = msg,
                UserState = userState
            };
            queueMessage.Enqueue(msgObj);
        }

    }
}
