/*
 * Handles chat messages in both directions. Outgoing messages are sent through xmppClient, cached,
 * and their ids kept in conSendMessageIds until a receipt arrives; XmppClientOnMessageReceipted
 * then records the result and broadcasts UPDATE_MESSAGE_STATUS. Incoming stanzas are drained from
 * lstMessage by a long-running loop and pass through HandelMessage, which peels off revokes, group
 * subject changes, receipts, notices, online-file handshakes and live templates before caching and
 * storing the rest and possibly sending an auto reply. Local and remote revokes end in
 * RevokeMessage(Revoke), which updates cache, subscribers and history in that order.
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
using WelriLix.mvc.Common.ProcessProcotol;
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
    public partial class XMPPServerProxy
    {
        /// <summary>
        /// Handles the client's send receipts: e.SrcUserState is the object that was sent, and the
        /// text of e.UserState becomes its message or send time.
        /// </summary>
        private void XmppClientOnMessageReceipted(MessageReceiptEventArgs e)
        {
            bool isSendSuccess = false;

            if (e.SendStatus == MessageSendStatus.Success)//消息发送成功
            {
                if (e.SrcUserState is IChatMessageModel)
                {
                    var userState = e.SrcUserState as IChatMessageModel;
                    // A confirmed send clears any revoke flag on the model.
                    userState.IsRevoke = false;
                    userState.Mtime = e.UserState.ToString();
                    // Notice models stop here, with no history row, no cache update and no
                    // broadcast.
                    if (userState is noticeMessageModel)
                    {
                        return;
                    }
                    // Only an id still pending in conSendMessageIds is recorded, so a repeated
                    // receipt for an id already taken inserts no second history row and sends no
                    // second broadcast.
                    if (TryTakeSendMessageId(userState.MsgId))
                    {
                        ChatHistoryHelper.Instance.Insert(userState);
                        MessageCatcheProxy.Instance.InSendCompletedMessage(userState, true, userState.Mtime);
                        isSendSuccess = true;
                    }
                }
                else if (e.SrcUserState is LiveMessageSendParam)
                {
                    var srcUserstate = e.SrcUserState as LiveMessageSendParam;
                    // Live messages marked for caching are re-queued with their send time set;
                    // every live message returns here, before the status broadcast below.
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
                // A failed send is marked failed with an empty time only when it carries a MsgId.
                if (e.SrcUserState is IChatMessageModel && !string.IsNullOrEmpty((e.SrcUserState as IChatMessageModel).MsgId))
                {
                    MessageCatcheProxy.Instance.InSendCompletedMessage(e.SrcUserState as IChatMessageModel, false, string.Empty);
                    isSendSuccess = true;
                }
            }

            //消息发送成功其中，更新Tag，对历史记录发送成功状态进行调整.
            if (isSendSuccess)
            {
                // Subscribers receive the whole receipt args, including SrcUserState.
                Messenger.Default.Send(e, MessengerTokenEnum.UPDATE_MESSAGE_STATUS);
            }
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
            // File receipts and headline messages are neither cached nor tracked as pending. The
            // lambda runs with the built model: it caches the model and, when func returns false,
            // marks it failed and returns false to the client.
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
                            // The failure receipt is broadcast from a background task after a 50
                            // ms pause rather than inside the send call, and goes straight to
                            // UPDATE_MESSAGE_STATUS without passing through
                            // XmppClientOnMessageReceipted.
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
        /// 消息进入消息池子咯
        /// 消息发送队列，
        /// </summary>
        /// <param name="model"></param>
        /// <param name="isAutoReply"></param>
        private void InMessage(IChatMessageModel model, bool isAutoReply)
        {
            // The id is registered as pending first so the later receipt can be matched; auto
            // replies go to the plain message cache, other sends to the send cache.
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

        /// <summary>
        /// Takes this message's id out of the sent ids; the other ids are put back.
        /// </summary>
        private bool TryTakeSendMessageId(string msgId)
        {
            // Drains ids until the wanted one is found, then puts every other drained id back; the
            // lock keeps two receipts from draining at once. Example: pending a, b, c and msgId c:
            // if c comes out last, a and b are re-added and true is returned; if msgId is absent,
            // all are drained, re-added and false is returned. Only one copy of a duplicated id is
            // removed.
            lock (conSendMessageIds)
            {
                List<string> others = new List<string>();
                string id;
                bool found = false;
                while (!found && conSendMessageIds.TryTake(out id))
                {
                    found = id == msgId;
                    if (!found)
                    {
                        others.Add(id);
                    }
                }
                others.ForEach(conSendMessageIds.Add);
                return found;
            }
        }

        /// <summary>
        ///  消息处理仓库，针对聊天界面的缓存消息，组装好对象后发送消息通知
        /// </summary>
        /// <param name="msg"></param>
        private void HandelMessage(agsXMPP.protocol.client.Message msg)
        {
            #region 处理消息撤回

            // Each branch below consumes the stanza and returns, so revokes, subject changes,
            // receipts and notices never reach the chat cache.
            if (HandelRevokeMessage(msg))
            {
                return;
            }

            #endregion

            #region 处理群昵称更改

            // A subject with no body is a group name change for the sender's user part.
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
                // A body-less receipt updates the receipt state of the message named by its id
                // attribute.
                var received = msg.SelectSingleElement<agsXMPP.protocol.extensions.msgreceipts.Received>();
                var msgId = received.GetAttribute("id");
                var type = received.GetAttribute("type");
                ReceiveReceiptType t = ReceiveReceiptType.Unknown;
                // If the type attribute is missing or cannot be parsed, TryParse sets t to the
                // enum's default value, Unknown.
                Enum.TryParse(type, out t);
                MessageCatcheProxy.Instance.SetOtherResourceReceipt(msgId, t);
                return;
            }

            #endregion

            #region 处理同资源接收消息

            // Any stanza with a non-null Recipient, even an empty one, goes to notice handling.
            if (msg.Recipient != null)
            {
                EncodeNoticeMessage(msg);
                return;
            }

            #endregion

            //记录接受的都是推送过来的消息
            var model = MessageCatcheProxy.GetChatModel(msg,msg.Type==agsXMPP.protocol.client.MessageType.groupchat?MessageType.groupchat: MessageType.chat);
            // Messages from unknown users or groups are dropped, as are bodies that yield no
            // message data.
            if (!CheckUserIsExist(model))
            {
                return;
            }
            var clientMessage = ChatProcess2.GetMessageData(model.Message);
            if (clientMessage == null)
            {
                return;
            }
            // Online-file handshakes go to the file hook and are neither shown nor cached.
            if (ChatProcess2.IsOnlineFileSend(clientMessage))
            {
                OnLineFileHandShake(model);
                //在线文件的握手消息不显示在聊天界面,不缓存.
                return;
            }

            #region 处理直播消息

            bool isLiveTemplate = false;
            CheckLiveTemplateMessage(model, clientMessage, ref isLiveTemplate);
            if (isLiveTemplate)
            {
                return;
            }
            #endregion

            #region 过滤消息

            // A file receipt is dropped when GetMessageIsReceive is false for the model.
            if (!MessageCatcheProxy.GetMessageIsReceive(model) && ChatProcess2.IsFileReceipt(clientMessage))
            {
                return;
            }
            #endregion

            //缓存聊天记录
            MessageCatcheProxy.Instance.InCacheMessage(model);
            // Everything left is cached, but only chat and groupchat stanzas are written to
            // history.
            if (msg.Type == agsXMPP.protocol.client.MessageType.chat ||
                msg.Type == agsXMPP.protocol.client.MessageType.groupchat)
            {
                ChatHistoryHelper.Instance.Insert(model);
            }
            //这个消息在缓存成功后才去查看是否需要回复。
            if (model is chatMessageModel && MessageCatcheProxy.GetMessageIsReceive(model))
            {
                // Auto reply runs only after caching, and only for one-to-one models for which
                // GetMessageIsReceive is true.
                AutoMessageReply(model.FromUserNo, clientMessage);
            }
        }

        /// <summary>
        /// 撤回消息
        /// </summary>
        /// <param name="revoke"></param>
        public void RevokeMessage(Revoke revoke)
        {
            // Cache first, then subscribers through the RevokeMessage token, then history.
            MessageCatcheProxy.Instance.RevokeMessage(revoke.ChatId,revoke.MsgId);
            Messenger.Default.Send(revoke, MessengerTokenEnum.RevokeMessage);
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
            // Built as a headline model: an empty or whitespace Recipient marks a third-party
            // server notice, a live body goes to meeting handling, and anything else is cached and
            // stored only if CheckUserIsExist accepts it.
            var model = MessageCatcheProxy.GetChatModel(msg, MessageType.headline);
            if (string.IsNullOrWhiteSpace(msg.Recipient))
            {
                ThirdNoticeHandel(model as noticeMessageModel);
                return;
            }
            if (ChatProcess2.IsLive(msg.Body))
            {
                HandleMeetingMessage(msg.Subject, msg.Body);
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
            // status is UserState.Busy, D or N and auto reply is enabled.
            if (clientMessage == null)
            {
                return;
            }
            //如果联系人库中有这个人，就应该回复。
            if (UserProxy.Instance.GetUserBy(userNo) != null)
            {
                var status = UserStatusProxy.Instance.CurrentUserStatus().UserState;
                if ((status == UserState.Busy || status == UserState.Disturb ||
                    status == UserState.Leaveing) && AppInitProxy.Instance.IsAutoReply) //监测是否开启了自动回复
                {
                    //首先验证是否是文件发送的角标信息.
                    if (ChatProcess2.IsFileReceipt(clientMessage))
                    {
                        return;
                    }
                    //验证消息是否是自动回复，
                    if (!ChatProcess2.IsAutoReply(clientMessage))
                    {
                        // Messages that are themselves auto replies get no answer, so two clients
                        // both set to auto reply do not answer each other endlessly. The text
                        // comes from the default model of the proxy registered as AutoReplyProxy;
                        // without one, no reply is sent.
                        var autoReply =
                            (AppFacde.GetInstance().GetProxy("AutoReplyProxy") as MessageReplyProxy).GetDefaultModel();
                        if (autoReply != null)
                        {
                            //组装自动消息前缀。
                            var replyMessage = string.Format("[自动回复]{0}", autoReply.Message);
                            // The text gets a fixed prefix and is then encoded together with the
                            // current user's name.
                            replyMessage = ChatProcess2.EncodeAutoReplyMessage(replyMessage,
                                UserProxy.Instance.CurrentUser.UserName);
                            SendAutoReplyMessage(replyMessage, userNo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 第三方server通知处理
        /// </summary>
        /// <param name="model"></param>
        private void ThirdNoticeHandel(noticeMessageModel model)
        {
            // Parses the notice body as ThirdMessageData; bodies that do not parse are dropped.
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
            // The third-party proxy is fetched on first use; the data is stamped with the notice
            // model, subject, raw message and time before it is stored.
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
        /// Set on the first third-party notice and reused afterwards.
        /// </summary>
        private ThirdMessageProxy _thirdMessageProxy;

        /// <summary>
        /// 已开始读取离线消息
        /// </summary>
        public bool IsStartRead { get; set; }

        /// <summary>
        /// 自动回复
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="target"></param>
        public string SendAutoReplyMessage(string msg, string target)
        {
            // The text is HTML-encoded and no pre-send hook is passed, so the model is registered
            // as pending and put in the plain message cache only after the client has returned it.
            msg = System.Web.HttpUtility.HtmlEncode(msg);
            IChatMessageModel model = xmppClient.SendMessage(msg, target, MessageType.chat, false, null);
            InMessage(model, true);
            return model.MsgId;
        }

        /// <summary>
        ///     接收消息线程
        /// </summary>
        partial void CreateReceiveMessageThread()
        {
            // Replaces the queue and starts one long-running loop that never ends: it pauses 100
            // ms when the queue is empty and 10 ms after every pass. Only Message items are
            // handled; other objects are dequeued and dropped. An exception from one message is
            // logged and the loop goes on.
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
        public static bool CheckUserIsExist(IChatMessageModel model)
        {
            // Group models need the group in GroupFactory and chat models the target user in
            // UserProxy; notices always pass, any other model type fails, and any exception counts
            // as not existing.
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

        partial void AttachMessageReceipt()
        {
            // Paired with DetachMessageReceipt; until it is attached, no send receipt is processed
            // here.
            xmppClient.MessageReceipted += XmppClientOnMessageReceipted;
        }

        partial void DetachMessageReceipt()
        {
            xmppClient.MessageReceipted -= XmppClientOnMessageReceipted;
        }

        /// <summary>
        /// 处理消息撤回
        /// 都是通知处理，没有消息体处理
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool HandelRevokeMessage(Message msg)
        {
            // Returns true whenever a Revoke element is present, so HandelMessage drops the stanza
            // even when ChatId or MsgId is empty and nothing is revoked.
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
            // In a non-group revoke that names the current user as ChatId, the user part of msg.To
            // becomes the chat id before revoking.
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
            // Applies an accepted revoke locally; group models are skipped here.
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
        /// <param name="model"></param>
        public void RevokeMessage(IChatMessageModel model)
        {
            MessageType type = model is groupMessageModel
                ? MessageType.groupchat
                : MessageType.chat;
            // Sends the revoke request with the message time and registers RevokeMessageResult
            // under the returned id through ActionId.
            var id = xmppClient.RevokeMessage(model.TargetId, model.MsgId, type, model.Mtime);
            ActionId(id,
                args => { RevokeMessageResult(model, args); });
        }

        private void RevokeMessageResult(IChatMessageModel model, XmppIqReturnEventArgs args)
        {
            // Success applies the revoke locally through HandelRevokeMessage(model); any other
            // status shows a dialog saying messages sent more than two minutes ago cannot be
            // revoked.
            if (args.Status == IqReceiveStatus.Success)
            {
                HandelRevokeMessage(model);
            }
            else
            {
                DialogHelper.ShowDialog(null, "发送时间超过2分钟的消息，不能被撤回。");
            }
        }
    }
}
