/*
 * Wraps an agsXMPP client connection and runs all traffic through concurrent queues, each drained
 * by its own endless background loop. Connection callbacks only enqueue incoming presences,
 * messages and IQs; the loops then pass them to virtual hooks that subclasses override. Outgoing
 * IQs and messages are queued, sent by their loops, and then held in tracking lists with a running
 * stopwatch. They stay there until a matching result or receipt marks them received, or until the
 * timeout passes. Two checker loops then report each outcome through another queue and hook, and
 * the tracking lists are shared under two lock objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.receipt;
using agsXMPP.protocol.sasl;
using agsXMPP.sasl;
using agsXMPP.Xml.Dom;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.agsXMPPNet.iq;
using WelriLix.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;

namespace WelriLix.agsXMPPNet
{
    public class MessageBase
    {
        /// <summary>
        /// Created in Init after the loops have started; subclasses use it to connect and log in.
        /// </summary>
        protected XmppClientConnection xmpp;
        /// <summary>
        /// Milliseconds; the checker loop compares it with the stopwatch using a strict
        /// greater-than and rereads it on every pass, so a change applies to items already in
        /// flight.
        /// </summary>
        private int timeoutSendMessage;
        private int timeoutSendIq;
        /// <summary>
        /// Starts true, so incoming Message stanzas pile up in queueReceiveMessage until a caller
        /// sets it to false; presence and IQ processing are not gated by it.
        /// </summary>
        private bool isPauseReadMessage;  //控制登录成功后继读收发消息线程
        private ConcurrentQueue<IQ> queueReceiveIq; //收到的iq消息队列
        private ConcurrentQueue<Message> queueReceiveMessage;//收到的Message消息队列
        private ConcurrentQueue<IqObject> queueIq;  //Iq等待发送队列
        private ConcurrentQueue<MessageObject> queueMessage;  //消息等待发送队列
        private ConcurrentQueue<Presence> queuePresence; //接收到的Presence对象
        /// <summary>
        /// Plain List shared by the send loop, ReceiveReqIq and the checker loop; every access goes
        /// through a lock on messageTimeOutObject.
        /// </summary>
        private List<MessageObject> lstMessage;  //消息等待阻塞
        /// <summary>
        /// Shared like lstMessage, but guarded by iqTimeOutObject.
        /// </summary>
        private List<IqObject> lstIq;//Iq等待阻塞
        private ConcurrentQueue<IqReqEventArgs> queueIqReqReceiveArg; //Iq请求返回等待处理
        private ConcurrentQueue<MessageReceiptEventArgs> queueMessageReceiptArg; //信息发送处理

        private ConcurrentQueue<IqNoticeReceiveEventArgs> queueNoticeArg; //通知等待处理队列
        /// <summary>
        /// Assigned in CreateCheckIqTimeOutThread before the checker task starts.
        /// </summary>
        private object iqTimeOutObject;  //超时处理线程使用对象
        private object messageTimeOutObject;  //超时处理线程使用对象
        /// <summary>
        /// Read in XmppOnOnSaslStart to choose the SASL mechanism: PLAIN when true, CLUSTER
        /// otherwise; this class never sets it.
        /// </summary>
        protected internal bool _isFirstLogin;  

        #region constructing function

        public MessageBase()
        {
            timeoutSendMessage = 5000;
            timeoutSendIq = 5000;
            isPauseReadMessage = true;
            // InitThread runs first because it creates the queues, lists and lock objects the
            // loops use; Init then creates the connection whose callbacks feed those queues.
            InitThread();
            Init();
        }
        #endregion

        #region Property

        public XmppClientConnection Xmpp
        {
            get { return xmpp; }
        }

        public bool IsPauseReadMessage
        {
            get { return isPauseReadMessage; }
            set { isPauseReadMessage = value; }
        }

        public int TimeoutSendIq
        {
            get { return timeoutSendIq; }
            set { timeoutSendIq = value; }
        }

        public int TimeoutSendMessage
        {
            get { return timeoutSendMessage; }
            set { timeoutSendMessage = value; }
        }

        #endregion

        #region  开启所需要的线程
        /// <summary>
        /// Builds every queue and list, then starts ten loops that never exit; the plain threads
        /// are background threads and the rest are LongRunning tasks.
        /// </summary>
        private void InitThread()
        {
            queuePresence=new ConcurrentQueue<Presence>();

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

        #region 接收Presence

        private void CreatePresenceReceiveThread()
        {
            // Sleeps 10 ms after every check, so at most about one presence is handled per 10 ms.
            Task.Factory.StartNew(() =>
            {
                bool getQueue = false;
                Presence pres = null;
                while (true)
                {
                    getQueue = queuePresence.TryDequeue(out pres);
                    if (getQueue)
                    {
                        PresenceReceive(pres);
                    }
                    Thread.Sleep(10);
                }

            },TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Default does nothing; it runs on the presence loop, so a slow override delays every
        /// later presence.
        /// </summary>
        protected virtual void PresenceReceive(Presence pre)
        {
        }

        #endregion

        #region 接收Iq消息线程

        /// <summary>
        /// Drains the IQ outcome args that CheckIqTimeOut produces, not raw IQ stanzas; it sleeps 5
        /// ms after an item and 50 ms when the queue is empty.
        /// </summary>
        private void CreateIqReceiveThread()
        {
            var thread = new Thread(() =>
                {
                    IqReqEventArgs args = null;
                    bool isGet = false;
                    while (true)
                    {
                        isGet = queueIqReqReceiveArg.TryDequeue(out args);
                        if (isGet)
                        {
                            IqReceiveMessage(args);
                            Thread.Sleep(5);
                        }
                        else
                        {
                            Thread.Sleep(50);
                        }

                    }
                }) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Called once per IQ sent through SendIqMessage, carrying Success, Failed or Timeout
        /// together with the caller's state.
        /// </summary>
        public virtual void IqReceiveMessage(IqReqEventArgs arg)
        {
        }
        #endregion

        #region 接收发送消息的回执线程

        /// <summary>
        /// Drains the per-message outcome args built by OnMessageReceived.
        /// </summary>
        private void CreateMessageReceiptThread()
        {
            var thread = new Thread(() =>
            {
                MessageReceiptEventArgs receiveEventArgs = null;
                bool isGet = false;
                while (true)
                {
                    isGet = queueMessageReceiptArg.TryDequeue(out receiveEventArgs);
                    if (isGet)
                    {
                        MessageReceipt(receiveEventArgs);
                        Thread.Sleep(5);
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }

                }
            }) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Receives one arg per sent message, with SendStatus Receive or Timeout.
        /// </summary>
        public virtual void MessageReceipt(MessageReceiptEventArgs arg)
        {
        }

        #endregion

        #region 接收通知IQ消息线程

        /// <summary>
        /// Delivers notice args queued by OnIqNotice, one at a time.
        /// </summary>
        private void CreateNoticeThread()
        {
            Thread thread = new Thread(() =>
            {
                IqNoticeReceiveEventArgs args = null;
                bool isGet = false;
                while (true)
                {
                    isGet = queueNoticeArg.TryDequeue(out args);
                    if (isGet)
                    {
                        NoticeReceive(args);
                        Thread.Sleep(5);
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }

                }
            } ) { IsBackground = true } ;
            thread.Start();
        }

        /// <summary>
        /// Only orgUpdate notices are produced by ReceiveNoticeIq.
        /// </summary>
        public virtual void NoticeReceive(IqNoticeReceiveEventArgs arg)
        {
        }

        #endregion

        #region 检查Iq超时状态线程

        private void CreateCheckIqTimeOutThread()
        {
            iqTimeOutObject = new object();
            Task.Factory.StartNew(CheckIqTimeOut, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Copies the list under the lock and then works on the copy, so the send loop and
        /// ReceiveReqIq are not blocked while outcomes are raised. Example: with TimeoutSendIq
        /// 5000, an IQ sent at t=0 with no reply is still pending at t=4000. It is reported as
        /// Timeout on the first pass after t=5000, and a reply at t=6000 then finds no entry and is
        /// only logged.
        /// </summary>
        private void CheckIqTimeOut()
        {
            while (true)
            {
                Thread.Sleep(5);
                List<IqObject> iqitems = null;
                lock (iqTimeOutObject)
                {
                    iqitems = lstIq.ToList();
                }
                if (!iqitems.Any())
                {
                    Thread.Sleep(50);
                }
                else
                {
                    foreach (var iq in iqitems)
                    {
                        if (iq == null)
                        {
                            Console.WriteLine("iqitems值为空:" + iqitems.Count);
                            continue;
                        }
                        IqReceiveStatus status;
                        // IsReceive and Status were set together by ReceiveReqIq, to Success or
                        // Failed.
                        if (iq.IsReceive)  //已经返回Iq
                        {
                            status = iq.Status;
                        }
                        else if (!iq.IsTimeOut(timeoutSendIq))    //没有返回Iq且不超时
                        {
                            continue;
                        }
                        else  //超时
                        {
                            status = IqReceiveStatus.Timeout;
                            LogHelper.WriteLog(GetType(), "iq消息失败或者超时：" + iq.IqMessage);
                        }

                        // Once an entry is removed, any later reply with the same id no longer
                        // matches and is only logged.
                        iq.Stop();
                        lock (iqTimeOutObject)
                        {
                            lstIq.Remove(iq);
                        }
                        // UserState carries the reply's req element and SrcUserState carries the
                        // state given to SendIqMessage.
                        var arg = new IqReqEventArgs()
                                      {
                                          ReceiveStatus = status,
                                          Type = iq.Type,
                                          UserState = iq.ReceiveState,
                                          SrcUserState = iq.UserState,
                                          IqId = iq.IqId
                                      };
                        OnIqReqReceived(arg);
                        // A 1 ms pause between reported items.
                        Thread.Sleep(1);
                    }
                }
            }
        }

        #endregion

        #region 发送Iq消息线程

        /// <summary>
        /// Sends queued IQs in order, pausing 10 ms after each poll whether or not an item was
        /// found.
        /// </summary>
        private void CreateSendIqThread()
        {
            var sendThread = new Task(() =>
                                          {
                                              while (true)
                                              {
                                                  IqObject iqobj = null;
                                                  bool isDequeue = queueIq.TryDequeue(out iqobj);
                                                  if (isDequeue && iqobj !=null)
                                                  {
                                                      // The stanza's Id is copied at send time, and
                                                      // ReceiveReqIq matches replies on this value.
                                                      iqobj.IqId = iqobj.IqMessage.Id;
                                                      // Tracking is registered before Send, so a reply
                                                      // that arrives right away still finds its entry.
                                                      SendIqMessageCallBack(iqobj);
                                                      xmpp.Send(iqobj.IqMessage);
                                                  }
                                                  Thread.Sleep(10);
                                              }
                                          }, TaskCreationOptions.LongRunning);
            sendThread.Start();
        }

        /// <summary>
        /// Start clears IsReceive and restarts the stopwatch, so the timeout counts from the moment
        /// of sending.
        /// </summary>
        private void SendIqMessageCallBack(IqObject iq)
        {
            iq.Start();
            lock (iqTimeOutObject)
            {
                lstIq.Add(iq);
            }
        }
        #endregion

        #region 发送消息线程

        private void CreateCheckMessageTimeOutThread()
        {
            messageTimeOutObject = new object();
            Task.Factory.StartNew(CheckMessageTimeOut, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// Same snapshot-and-scan pattern as CheckIqTimeOut. Received messages keep the Receive
        /// status set by ReceiveReqIq, and timed-out ones are set to Timeout here before removal.
        /// </summary>
        private void CheckMessageTimeOut()
        {
            while (true)
            {
                Thread.Sleep(5);
                List<MessageObject> messageitems = null;
                lock (messageTimeOutObject)
                {
                    messageitems = lstMessage.ToList();
                }
                if (!messageitems.Any())
                {
                    Thread.Sleep(50);
                }
                else
                {
                    foreach (var message in messageitems)
                    {
                        if (message == null)
                            continue;

                        if (!message.IsReceive) //是否已经回执
                        {
                            if (!message.IsTimeOut(timeoutSendMessage))  //是否超时
                            {
                                continue;
                            }
                            else
                            {
                                message.SendStatus = MessageSendStatus.Timeout;
                                LogHelper.WriteLog(GetType(), "消息失败或者超时：" + message.Message);
                            }
                        }

                        message.Stop();
                        lock (messageTimeOutObject)
                        {
                            lstMessage.Remove(message);
                        }
                        OnMessageReceived(message);
                        Thread.Sleep(1);
                    }
                }
            }
        }

        /// <summary>
        /// Sends queued messages; it pauses 5 ms after a send and 50 ms when the queue is empty.
        /// </summary>
        private void CreateSendMessageThread()
        {
            var sendThread = new Task(() =>
            {
                while (true)
                {
                    MessageObject messageobj = null;
                    bool isDequeue = queueMessage.TryDequeue(out messageobj);
                    if (isDequeue && messageobj != null)
                    {
                        var structMessage = messageobj.Message;
                        // Receipts are matched against this value in ReceiveReqIq.
                        messageobj.MsgId = structMessage.Id;
                        SendMessageCallBack(messageobj);
                        xmpp.Send(structMessage);
                        Thread.Sleep(5);
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            }, TaskCreationOptions.LongRunning);
            sendThread.Start();
        }
        private void SendMessageCallBack(MessageObject message)
        {
            message.Start();
            lock (messageTimeOutObject)
            {
                lstMessage.Add(message);
            }
        }
        #endregion

        #region 事件发起

        /// <summary>
        /// UserState carries SendTime, which only ReceiveReqIq sets, so it stays null for a
        /// timed-out message.
        /// </summary>
        private void OnMessageReceived(MessageObject obj)
        {
            if (obj == null)
                return;
            var arg = new MessageReceiptEventArgs
                          {
                              MsgId = obj.MsgId,
                              SendStatus = obj.SendStatus,
                              SrcUserState = obj.UserState,
                              UserState = obj.SendTime
                          };
            queueMessageReceiptArg.Enqueue(arg);
        }

        #endregion

        #region Iq消息处理

        /// <summary>
        /// Waits 10 ms before handling each dequeued IQ and 50 ms when the queue is empty.
        /// </summary>
        private void CreateIqReceiveHandelThread()
        {
            var thread = new Thread(() =>
                                        {
                                            while (true)
                                            {
                                                IQ iqMsg = null;
                                                bool isGet = queueReceiveIq.TryDequeue(out iqMsg);
                                                if (isGet)
                                                {
                                                    Thread.Sleep(10);
                                                    HandelIqMessage(iqMsg);
                                                }
                                                else
                                                {
                                                    Thread.Sleep(50);
                                                }
                                            }
                                        }) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Only result IQs are processed, and each one is checked both as a notice and as a reply;
        /// get, set and error IQs are just logged.
        /// </summary>
        private void HandelIqMessage(IQ iqMsg)
        {
            if (iqMsg == null)
                return;
            IqType type = iqMsg.Type;
            if (type == IqType.result)  //应答包，返回执行结果
            {
                ReceiveNoticeIq(iqMsg.Notice);
                ReceiveReqIq(iqMsg);
            }
            else
            {
                LogHelper.SaveLogInfo(GetType(), "#467##IQ=Error: " + iqMsg, LogHelper.LogLevel.Error);
            }
        }

        /// <summary>
        /// Notice types other than orgUpdate fall through the switch and are ignored; any exception
        /// is logged and not rethrown.
        /// </summary>
        private void ReceiveNoticeIq(Element node)
        {
            if (node == null)
                return;
            if(!(node is agsXMPP.protocol.iq.notice.Notice))
                return;
            var notice = node as agsXMPP.protocol.iq.notice.Notice;
            try
            {
                switch (notice.Type)
                {
                    case "orgUpdate":
                        OnIqNotice(IqNoticeType.orgUpdate);
                        break;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog(GetType(), "ReceiveNoticeIq: " + ex);
            }
        }

        /// <summary>
        /// Only marks tracked entries, under their locks; removal and raising the outcome are left
        /// to the checker loops. A Receipt req completes the message with that id, and any other
        /// req completes the IQ whose IqId equals the reply's Id.
        /// </summary>
        private void ReceiveReqIq(agsXMPP.protocol.client.IQ iq)
        {
            if (iq.Req == null)
                return;
            var receipt = iq.Req as Receipt;
            if (receipt != null)
            {
                MessageObject messageobj;
                lock (messageTimeOutObject)
                {
                    // No match means the checker already removed the message after its timeout.
                    messageobj = lstMessage.FirstOrDefault(m => m.MsgId == receipt.Id);
                    if (messageobj != null)
                    {
                        messageobj.SendTime = receipt.SendTime;
                        messageobj.SendStatus = MessageSendStatus.Receive;
                        messageobj.IsReceive = true;
                    }
                    else
                    {
                        LogHelper.WriteLog(GetType(), "超时后出现的回执:" + receipt);
                    }
                }
            }
            else
            {
                IqObject iqobj;
                lock (iqTimeOutObject)
                {
                    // Matched on the reply's stanza Id, which must equal the request's Id as
                    // captured by the send loop.
                    iqobj = lstIq.FirstOrDefault(m => m.IqId == iq.Id);
                    if (iqobj == null)
                    {
                        LogHelper.WriteLog(GetType(), "超时后出现的iq消息返回:" + iq);
                    }
                    else
                    {
                        if (iq.Req == null)
                        {
                            iqobj.Status = IqReceiveStatus.Failed;
                        }
                        else
                        {
                            // The parsed req element, for example a UserOrgRelation, is handed to
                            // the caller as UserState.
                            iqobj.ReceiveState = iq.Req;
                            iqobj.Status = IqReceiveStatus.Success;
                        }
                        iqobj.IsReceive = true;
                    }
                }

            }
        }

        private void OnIqReqReceived(IqReqEventArgs arg)
        {
            queueIqReqReceiveArg.Enqueue(arg);
        }

        private void OnIqNotice(IqNoticeType noticeType)
        {
            var arg = new IqNoticeReceiveEventArgs
                          {
                              NoticeType = noticeType,
                              UserState = null
                          };
            queueNoticeArg.Enqueue(arg);
        }
        #endregion

        #region Message消息接收处理
        /// <summary>
        /// While IsPauseReadMessage is true, the loop only sleeps in 50 ms steps and leaves queued
        /// messages untouched.
        /// </summary>
        private void CreateMessageReceiveHandelThread()
        {
            var thread = new Thread(() =>
            {
                bool isGet = false;
                Message message=null;
                while (true)
                {
                    if (isPauseReadMessage)
                    {
                        Thread.Sleep(50);
                        continue;
                    }

                    isGet = queueReceiveMessage.TryDequeue(out message);
                    if (isGet)
                    {
                        MessageReceive(message);
                        Thread.Sleep(5);
                    }
                    else
                    {
                        Thread.Sleep(50);
                    }
                }
            }) { IsBackground = true };
            thread.Start();
        }

        /// <summary>
        /// Called for each incoming Message in arrival order once reading is unpaused; the default
        /// does nothing.
        /// </summary>
        public virtual void MessageReceive(Message msg)
        {

        }
        #endregion

        #region Iq消息发送处理

        /// <summary>
        /// Returns at once; the outcome arrives later through IqReceiveMessage, carrying the given
        /// type and userState.
        /// </summary>
        protected void SendIqMessage(IQ iqMessage, IqReqReturnType type, object userState = null)
        {
            queueIq.Enqueue(new IqObject()
            {
                IqMessage = iqMessage,
                Type = type,
                UserState = userState
            });
        }

        #endregion

        #region 发送消息处理

        /// <summary>
        /// Returns at once; the outcome arrives later through MessageReceipt with this userState as
        /// SrcUserState.
        /// </summary>
        protected void SendMessage(Message msg, object userState)
        {
            queueMessage.Enqueue(new MessageObject()
                                     {
                                         Message = msg,
                                         UserState = userState
                                     });
        }

        #endregion
        #endregion

        #region implement XMPP
        /// <summary>
        /// AutoPresence is off, so no presence is sent automatically, while the roster is still
        /// requested and the server host is resolved from the domain.
        /// </summary>
        private void Init()
        {
            xmpp = new XmppClientConnection();
            xmpp.AutoAgents = false;  
            xmpp.AutoPresence = false;
            xmpp.AutoRoster = true;
            xmpp.AutoResolveConnectServer = true;
            xmpp.Resource = ClientResource.Resource;
            xmpp.OnIq += XmppOnOnIq;
            xmpp.OnMessage += XmppOnOnMessage;
            xmpp.OnPresence += XmppOnOnPresence;
            xmpp.OnXmppConnectionStateChanged += XmppOnOnXmppConnectionStateChanged;
            xmpp.OnSaslStart += XmppOnOnSaslStart;
            xmpp.OnLogin += XmppOnOnLogin;
            xmpp.OnClose += XmppOnOnClose;
            xmpp.OnRegisterError += XmppOnOnRegisterError;
            xmpp.OnAuthError += XmppOnOnAuthError;
            xmpp.OnSocketError += XmppOnOnSocketError;
            xmpp.OnStreamError += XmppOnOnStreamError;
            RegistIQ();
        }

        /// <summary>
        /// Registers the element type so that req elements in this namespace are parsed as
        /// UserOrgRelation and show up as iq.Req.
        /// </summary>
        private void RegistIQ()
        {
            agsXMPP.Factory.ElementFactory.AddElementType("req", "com:jalneza:getrel", typeof(UserOrgRelation));
        }

        /// <summary>
        /// Only a conflict or system-shutdown child in the xmpp-streams namespace is reported, as
        /// StreamError and TimeOut respectively; names are trimmed and compared in lower case, and
        /// any other stream error is ignored.
        /// </summary>
        private void XmppOnOnStreamError(object sender, Element element)
        {
            //异地登录，返回错误码即可
            if (element.TagName.Trim() == "error" && element.FirstChild != null)
            {
                if (element.FirstChild.TagName.Trim().ToLower() == "conflict")
                {
                    if (element.FirstChild.Namespace.Trim().ToLower() == "urn:ietf:params:xml:ns:xmpp-streams")
                    {
                        OnUserLoginResult(UserLoginStatus.StreamError);
                        return;
                    }
                }
                else if (element.FirstChild.TagName.Trim().ToLower() == "system-shutdown")
                {
                    if (element.FirstChild.Namespace.Trim().ToLower() == "urn:ietf:params:xml:ns:xmpp-streams")
                        OnUserLoginResult(UserLoginStatus.TimeOut);
                }
            }
        }

        /// <summary>
        /// The full exception is logged before SocketError is reported.
        /// </summary>
        private void XmppOnOnSocketError(object sender, Exception exception)
        {
            LogHelper.SaveLogInfo(GetType(), "#64，SocketError：" + exception.Message + ", type=" + exception.GetType() + " , " + exception.ToString(), LogHelper.LogLevel.Error);
            OnUserLoginResult(UserLoginStatus.SocketError);
        }

        /// <summary>
        /// The parsed error info from LoginLimit is passed on as the param of OnUserLoginResult.
        /// </summary>
        private void XmppOnOnAuthError(object sender, Element element)
        {
            LogHelper.SaveLogInfo(GetType(), "#69，认证失败：" + element, LogHelper.LogLevel.Error);
            var loginAuth = new LoginLimit();
            var info = loginAuth.GetLoginAuthErrorInfo(element);
            OnUserLoginResult(UserLoginStatus.AuthError,info);
        }

        /// <summary>
        /// Reported as AuthError, but without any error info.
        /// </summary>
        private void XmppOnOnRegisterError(object sender, Element element)
        {
            OnUserLoginResult(UserLoginStatus.AuthError);
        }

        /// <summary>
        /// A closed connection is reported as Normal.
        /// </summary>
        private void XmppOnOnClose(object sender)
        {
            OnUserLoginResult(UserLoginStatus.Normal);
        }

        private void XmppOnOnLogin(object sender)
        {
            OnUserLoginResult(UserLoginStatus.Success);
        }

        /// <summary>
        /// Turning off Auto stops the library from choosing a mechanism itself, so the one chosen
        /// here is used.
        /// </summary>
        private void XmppOnOnSaslStart(object sender, SaslEventArgs args)
        {
            args.Auto = false;
            if (_isFirstLogin)
            {
                args.Mechanism = Mechanism.GetMechanismName(MechanismType.PLAIN);
            }
            else
            {
                args.Mechanism = Mechanism.GetMechanismName(MechanismType.CLUSTER);
            }
            LogHelper.SaveLogInfo(GetType(), "#92，SASL认证：" + args, LogHelper.LogLevel.Error);
        }

        /// <summary>
        /// Forwards with a null param, so overriding the two-argument overload is enough to see
        /// every result.
        /// </summary>
        protected virtual void OnUserLoginResult(UserLoginStatus status)
        {
            OnUserLoginResult(status,null);
        }

        /// <summary>
        /// Login, close and error outcomes all arrive here from the connection's callback thread;
        /// the default does nothing.
        /// </summary>
        protected virtual void OnUserLoginResult(UserLoginStatus status,object param)
        {
            
        }

        /// <summary>
        /// Only logs, at Error level; subclasses can override it to react to state changes.
        /// </summary>
        protected virtual void XmppOnOnXmppConnectionStateChanged(object sender, XmppConnectionState state)
        {
            LogHelper.SaveLogInfo(GetType(), "#99，XMPP连接状态变更：" + state, LogHelper.LogLevel.Error);
        }


        /// <summary>
        /// Connection callbacks only enqueue, so slow handling never blocks the connection's
        /// reading thread.
        /// </summary>
        private void XmppOnOnPresence(object sender, Presence pres)
        {
            queuePresence.Enqueue(pres);
        }

        private void XmppOnOnMessage(object sender, Message msg)
        {
            queueReceiveMessage.Enqueue(msg);
        }

        /// <summary>
        /// Error IQs are logged here and still enqueued, and HandelIqMessage logs them again as
        /// non-results.
        /// </summary>
        private void XmppOnOnIq(object sender, IQ iq)
        {
            if (iq.Type == IqType.error)
            {
                LogHelper.SaveLogInfo(GetType(), "#114#"  + iq,
                                      LogHelper.LogLevel.Error);
            }
            queueReceiveIq.Enqueue(iq);
        }

        #endregion

        #region 类

        /// <summary>
        /// Timing base for tracked IQs and messages. Before Start the elapsed time is zero, so
        /// IsTimeOut stays false for any non-negative limit.
        /// </summary>
        public class TimeOutObject
        {
            private bool isReceive;  //已经返回修改为true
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

            public bool IsReceive
            {
                get { return isReceive; }
                set { isReceive = value; }
            }

            /// <summary>
            /// Example: with timeOut 5000, an elapsed time of 5000.0 ms returns false and 5000.1 ms
            /// returns true.
            /// </summary>
            public bool IsTimeOut(int timeOut)
            {
                return timeStop.Elapsed.TotalMilliseconds > timeOut;
            }

            /// <summary>
            /// Stopping keeps the elapsed time, so IsTimeOut keeps returning the same answer
            /// afterwards.
            /// </summary>
            public void Stop()
            {
                if (timeStop.IsRunning)
                {
                    timeStop.Stop();
                }
            }
        }

        /// <summary>
        /// IqId is copied from IqMessage.Id when sent. Status and ReceiveState are filled by
        /// ReceiveReqIq, and UserState is the caller's state.
        /// </summary>
        private class IqObject : TimeOutObject
        {
            public IQ IqMessage { get; set; }
            public IqReqReturnType Type { get; set; }
            public object UserState { get; set; }
            public string IqId { get; set; }
            public IqReceiveStatus Status { get; set; }
            public object ReceiveState { get; set; }
        }

        /// <summary>
        /// MsgId is copied from Message.Id when sent. SendTime and a Receive status come from the
        /// receipt, or the status becomes Timeout.
        /// </summary>
        public class MessageObject : TimeOutObject
        {
            public Message Message { get; set; }
            public string MsgId { get; set; }
            public MessageSendStatus SendStatus { get; set; }
            public string SendTime { get; set; }
            public object UserState { get; set; }
        }
        #endregion
    }
}
