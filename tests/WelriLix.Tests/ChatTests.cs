using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.facd;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.mvc.Common.Update;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.XMPP;
using WelriLix.proxys;
using WelriLix.SQLite;
using Xunit;
using Message = agsXMPP.protocol.client.Message;
using MessageType = agsXMPP.protocol.client.MessageType;

namespace WelriLix.Tests
{
    /// <summary>
    /// One-to-one chat through XMPPServerProxy against prosody with stubs/prosody's module: the
    /// program (in a domain of its own, as teacher1) and another user's client (teacher2).
    /// </summary>
    public class ChatTests : IClassFixture<TwoUserServers<ChatTests.ChatRun>>
    {
        private static readonly TimeSpan Wait = Im.Wait;
        private const string Me = TwoUserRun.Me;
        private const string Other = TwoUserRun.Other;
        private readonly TwoUserServers<ChatRun> _servers;

        public ChatTests(TwoUserServers<ChatRun> servers)
        {
            _servers = servers;
        }

        /// <summary>teacher2's client sends a chat message: its text in the messages' JSON body.</summary>
        private string SendFromOther(string text)
        {
            string body = JsonConvert.SerializeObject(new ClientMessageData
            {
                Content = text,
                MsgType = ((int)ChatType.Single).ToString(),
                SendNo = Other,
                SendName = "李四"
            });
            return _servers.OtherClient.SendMessage(body, Me, MessageType.chat, false, null).MsgId;
        }

        /// <summary>teacher2's client sends a notice (a broadcast) to teacher1.</summary>
        private string SendNoticeFromOther(string subject, string text)
        {
            return _servers.OtherClient.SendBrocastMessage(new BroadMessageMvcModel
            {
                Subject = subject,
                Body = JsonConvert.SerializeObject(new ClientMessageData { Content = text, SendNo = Other, SendName = "李四" }),
                LstUser = new List<string> { Me },
                LstOrgan = new List<string>()
            }, true);
        }

        private Message TakeReceived(Func<Message, bool> match)
        {
            return Im.Take(_servers.Received, match);
        }

        [Fact]
        public void AMessageSentFromTheWindowReachesTheOtherUserAndIsStoredAndListedInTheRecentChats()
        {
            string msgId = _servers.Run.Send(Other, "明天上午九点开会 www.example.org");

            Message received = TakeReceived(m => m.Id == msgId);
            ClientMessageData data = ChatProcess2.GetMessageData(received.Body);
            Assert.Equal("明天上午九点开会 www.example.org", data.Content);
            Assert.Equal(((int)ChatType.Single).ToString(), data.MsgType);
            Assert.Equal(Me, data.SendNo);

            // Stored in the user's database (011) once the server acknowledged it, and it is the
            // last message of the conversation in the recent chats.
            Assert.Contains(msgId, _servers.Run.WaitStored(Other, msgId));
            Assert.Equal(msgId, _servers.Run.LastMessageId(Other));
        }

        [Fact]
        public void AReceivedMessageIsUnreadInTheRecentChatsUntilTheWindowReadsItAndItsSenderRevokesIt()
        {
            int unread = _servers.Run.UnreadCount(Other);
            string msgId = SendFromOther("这条消息会撤回");

            // No chat window is open: the conversation heads the recent chats with one more unread.
            Assert.True(_servers.Run.WaitCached(Other, msgId, false), "the message did not reach the cache");
            Assert.Equal(msgId, _servers.Run.LastMessageId(Other));
            Assert.Equal(unread + 1, _servers.Run.UnreadCount(Other));
            Assert.Contains(msgId, _servers.Run.WaitStored(Other, msgId));

            // The chat window, when opened, reads what is unread.
            Assert.Contains(msgId, _servers.Run.ReadAsWindow(Other));
            Assert.Equal(0, _servers.Run.UnreadCount(Other));

            _servers.OtherClient.RevokeMessage(Me, msgId, MessageType.chat, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));

            Assert.True(_servers.Run.WaitCached(Other, msgId, true), "the revoke did not reach the cache");
            Assert.True(_servers.Run.IsStoredRevoked(Other, msgId), "the stored message is not marked revoked");
            Assert.DoesNotContain(msgId, _servers.Run.Search(Other, "撤回"));
        }

        [Fact]
        public void HistorySearchFindsAMessageByItsText()
        {
            string wanted = SendFromOther("请把期末试卷发给我");
            string other = SendFromOther("好的，收到");
            Assert.True(_servers.Run.WaitCached(Other, other, false));
            _servers.Run.WaitStored(Other, other);

            List<string> found = _servers.Run.Search(Other, "期末");
            Assert.Contains(wanted, found);
            Assert.DoesNotContain(other, found);
            Assert.Empty(_servers.Run.Search(Other, "不存在的内容"));
        }

        [Fact]
        public void WhileAwayTheProgramAnswersWithTheDefaultAutoReplyOnce()
        {
            _servers.Run.SetAway("我现在不在，稍后回复");
            try
            {
                SendFromOther("在吗？");

                Message reply = TakeReceived(m => m.From.User == Me);
                ClientMessageData data = ChatProcess2.GetMessageData(reply.Body);
                Assert.Equal("[自动回复]我现在不在，稍后回复", data.Content);
                Assert.True(ChatProcess2.IsAutoReply(data));
            }
            finally
            {
                _servers.Run.SetOnline();
            }
        }

        [Fact]
        public void OnlyAnIdThatWasSentCanBePeekedAmongTheSentIds()
        {
            // A message whose picture fails to upload is not sent, and its id stays among the sent ids.
            Tuple<bool, bool> peeked = _servers.Run.PeekAfterBlockedSend(Other, "图片没传上去");
            Assert.True(peeked.Item1, "the blocked message's id is not among the sent ids");
            Assert.False(peeked.Item2, "an id never sent is found among the sent ids");
        }

        [Fact]
        public void AReceivedNoticeCarriesItsRecipientsToTheNoticeWindow()
        {
            string msgId = SendNoticeFromOther("放假通知", "周五放假");

            Assert.Equal(new[] { Me }, _servers.Run.NoticeRecipients(msgId));
            // Read back from the server as the unread notice at the next login: the window opens it, naming no one.
            Assert.Null(_servers.Run.FetchedNoticeRecipients(msgId));
        }

        [Fact]
        public void AReceivedNoticeIsOnTheMessageManagersSystemTabUntilItIsCleared()
        {
            string msgId = SendNoticeFromOther("开会通知", "周一开会");

            List<string> page = _servers.Run.WaitNoticePage(msgId);
            Assert.Contains(msgId, page);
            Assert.Equal(page.Count, _servers.Run.NoticeCount());

            _servers.Run.ClearNotices();
            Assert.Equal(0, _servers.Run.NoticeCount());
            Assert.Empty(_servers.Run.NoticePage());
        }

        [Fact]
        public void AUserBusyBeforeTheLoginIsBusyInTheStatusesTheLoginLoads()
        {
            const string busy = "teacher4";
            Im.RegisterImUser(_servers.Prosody, busy, TwoUserRun.Password);
            XmppClient client = Im.LogIn(_servers.Prosody, busy, TwoUserRun.Password, new BlockingCollection<Message>());
            try
            {
                client.ChangeStatus(UserState.Busy);
                // The pushed presence came first; the statuses loaded after it replace what it set.
                Assert.True(_servers.Run.WaitStatus(busy, UserState.Busy), "the busy presence did not reach the program");
                Assert.Equal(UserState.Busy, _servers.Run.LoadStatusesAsLogin(busy));
            }
            finally
            {
                client.LoginOut();
            }
        }

        [Fact]
        public void AnotherUserSeesTheProgramsDoNotDisturb()
        {
            _servers.Run.ChooseStatus(UserState.Disturb);
            try
            {
                // Read as the other user's program reads a presence (XMPPServerProxy.recivePresence_delegate).
                Im.Take(_servers.Presences, p => p.From.User == Me && UserStatus.GetUserStatus(p.Status) == UserState.Disturb);
            }
            finally
            {
                _servers.Run.ChooseStatus(UserState.Online);
            }
        }

        [Fact]
        public void AnotherUsersLoginAndLogoutAreShownToTheProgram()
        {
            const string third = "teacher3";
            Im.RegisterImUser(_servers.Prosody, third, TwoUserRun.Password);

            XmppClient client = Im.LogIn(_servers.Prosody, third, TwoUserRun.Password, new BlockingCollection<Message>());
            Assert.True(_servers.Run.WaitStatus(third, UserState.Online), "the login did not reach the program");

            client.LoginOut();
            Assert.True(_servers.Run.WaitStatus(third, UserState.Offline), "the logout did not reach the program");
        }

        /// <summary>The program's IM side in a domain of its own: settings, database, XMPPServerProxy and the caches.</summary>
        public class ChatRun : TwoUserRun
        {
            protected override void Prepare()
            {
                UserProxy.Instance.CurrentUserNo = Me;
                UpdateHelper.UpdateDb();
                // The reply and record proxies, as the login registers them.
                WelriLix.Common.Login.OnLineRefreshDataHelper.SetProgramProxy();
            }

            /// <summary>
            /// Sends as the chat window does: the typed text split into its parts, encoded, sent
            /// through XMPPServerProxy; returns once the server acknowledged it.
            /// </summary>
            public string Send(string target, string text)
            {
                var receipts = new BlockingCollection<MessageReceiptEventArgs>();
                Messenger.Default.Register<MessageReceiptEventArgs>(this, MessengerTokenEnum.UPDATE_MESSAGE_STATUS, receipts.Add);
                try
                {
                    var chatType = ChatType.Single;
                    var datas = CopyDataHelper.CorrectSendData(ChatProcess2.RegexTextValue(text)).ToList();
                    string message = ChatProcess2.EncodeMessage(ref chatType, datas);
                    string msgId = XMPPServerProxy.Instance.SendMessage(message, target, MessageType.chat, false, null);
                    MessageReceiptEventArgs receipt;
                    while (receipts.TryTake(out receipt, Wait))
                    {
                        if (receipt.MsgId == msgId || (receipt.SrcUserState as IChatMessageModel)?.MsgId == msgId)
                        {
                            Assert.Equal(MessageSendStatus.Success, receipt.SendStatus);
                            return msgId;
                        }
                    }
                    throw new TimeoutException();
                }
                finally
                {
                    Messenger.Default.Unregister<MessageReceiptEventArgs>(this, MessengerTokenEnum.UPDATE_MESSAGE_STATUS);
                }
            }

            /// <summary>
            /// Sends as the chat window does a message whose picture upload fails (the send is
            /// blocked); whether the blocked message's id and an id never sent can be peeked.
            /// </summary>
            public Tuple<bool, bool> PeekAfterBlockedSend(string target, string text)
            {
                var chatType = ChatType.Single;
                string message = ChatProcess2.EncodeMessage(ref chatType, CopyDataHelper.CorrectSendData(ChatProcess2.RegexTextValue(text)).ToList());
                string msgId = XMPPServerProxy.Instance.SendMessage(message, target, MessageType.chat, false, () => false);
                return Tuple.Create(XMPPServerProxy.Instance.CanPeekMsgId(msgId), XMPPServerProxy.Instance.CanPeekMsgId(Guid.NewGuid().ToString("N")));
            }

            /// <summary>
            /// The users a received notice names, read as the notice window (NoticeReceiveViewModel, WPF) reads
            /// them from the model the program hands on (to the tray balloon and the history).
            /// </summary>
            public List<string> NoticeRecipients(string msgId)
            {
                var received = new BlockingCollection<IChatMessageModel>();
                Messenger.Default.Register<IChatMessageModel>(this, MessengerTokenEnum.ReceiveMessage, received.Add);
                try
                {
                    IChatMessageModel model;
                    while (received.TryTake(out model, Wait))
                    {
                        if (model.MsgId == msgId)
                        {
                            return JsonToObject.GetNOticeMessage(model.ToUserNo).userList;
                        }
                    }
                    throw new TimeoutException();
                }
                finally
                {
                    Messenger.Default.Unregister<IChatMessageModel>(this, MessengerTokenEnum.ReceiveMessage);
                }
            }

            /// <summary>
            /// The users a notice names once fetched back by its id, as the login loads the unread notice
            /// (LoginSuccessCommand.LoadChatHistoryToCache) for the tray, read as the notice window reads them.
            /// </summary>
            public List<string> FetchedNoticeRecipients(string msgId)
            {
                MessageCatcheProxy.Instance.LoadUnReadNoticeMessage(WelriLix.ctrol.LoginSuccessCommand.GetUnReadNoticeMessage(msgId));
                IChatMessageModel model = MessageCatcheProxy.Instance.ReadMessage("headline_bb").Last(m => m.MsgId == msgId); // the notices' conversation
                return JsonToObject.GetNOticeMessage(model.ToUserNo).userList;
            }

            /// <summary>The last message of the target's recent chat, null when it is not listed.</summary>
            public string LastMessageId(string target)
            {
                if (!MessageCatcheProxy.Instance.GetAllHistoryMessage().Contains(target))
                {
                    return null;
                }
                return MessageCatcheProxy.Instance.GetMessageCache(target).LastModel.MsgId;
            }

            public int UnreadCount(string target)
            {
                MessageCacheInfo info = MessageCatcheProxy.Instance.GetMessageCache(target);
                return info == null ? 0 : info.UnreadCount;
            }

            /// <summary>What the open chat window reads when a message comes in.</summary>
            public List<string> ReadAsWindow(string target)
            {
                return MessageCatcheProxy.Instance.ReadMessage(target).Select(m => m.MsgId).ToList();
            }

            /// <summary>Waits until the message is the target's last cached one (and revoked, if asked).</summary>
            public bool WaitCached(string target, string msgId, bool isRevoked)
            {
                DateTime until = DateTime.Now + Wait;
                while (DateTime.Now < until)
                {
                    MessageCacheInfo info = MessageCatcheProxy.Instance.GetMessageCache(target);
                    if (info != null && info.LastModel != null && info.LastModel.MsgId == msgId && info.LastModel.IsRevoke == isRevoked)
                    {
                        return true;
                    }
                    Thread.Sleep(50);
                }
                return false;
            }

            private static List<IChatMessageModel> Stored(string target)
            {
                return new MessageRecordProxy(MessageRecordProxy.WhisperMessageRecord).GetList(new userHistoryModel { UserNo = target });
            }

            /// <summary>The ids of the target's stored messages, once the given one is among them.</summary>
            public List<string> WaitStored(string target, string msgId)
            {
                DateTime until = DateTime.Now + Wait;
                List<string> ids;
                do
                {
                    ids = Stored(target).Select(m => m.MsgId).ToList();
                    if (ids.Contains(msgId))
                    {
                        break;
                    }
                    Thread.Sleep(50);
                } while (DateTime.Now < until);
                return ids;
            }

            public bool IsStoredRevoked(string target, string msgId)
            {
                DateTime until = DateTime.Now + Wait;
                while (DateTime.Now < until)
                {
                    if (Stored(target).Any(m => m.MsgId == msgId && m.IsRevoke))
                    {
                        return true;
                    }
                    Thread.Sleep(50);
                }
                return false;
            }

            /// <summary>The stored notices as the message manager's 系统消息 tab reads them (the proxy the login registers).</summary>
            private static NoticeMessageProxy Notices
            {
                get { return (NoticeMessageProxy)AppFacde.GetInstance().GetProxy(typeof(NoticeMessageProxy).Name); }
            }

            /// <summary>The ids on the tab's first page.</summary>
            public List<string> NoticePage()
            {
                return Notices.GetModel(new userHistoryModel { PageIndex = 1, PageSize = 20 }).Select(m => m.MsgId).ToList();
            }

            /// <summary>The tab's first page, once the given notice is among them (or the wait ran out).</summary>
            public List<string> WaitNoticePage(string msgId)
            {
                DateTime until = DateTime.Now + Wait;
                List<string> ids;
                do
                {
                    ids = NoticePage();
                    if (ids.Contains(msgId))
                    {
                        break;
                    }
                    Thread.Sleep(50);
                } while (DateTime.Now < until);
                return ids;
            }

            /// <summary>The count the tab's navigator pages by.</summary>
            public int NoticeCount()
            {
                return Notices.GetMaxCount();
            }

            /// <summary>The tab's 清空.</summary>
            public void ClearNotices()
            {
                Notices.Delete();
            }

            /// <summary>The message manager's search over the target's stored messages.</summary>
            public List<string> Search(string target, string text)
            {
                var record = new MessageRecordProxy(MessageRecordProxy.WhisperMessageRecord);
                return new HistoryMessageHelper().Search(record, new userHistoryModel { UserNo = target }, text).Select(m => m.MsgId).ToList();
            }

            /// <summary>Away, with auto reply on and the given default reply (the settings window's choices).</summary>
            public void SetAway(string reply)
            {
                var proxy = (MessageReplyProxy)AppFacde.GetInstance().GetProxy(MessageReplyProxy.AUTOREPLY);
                var model = new messageReplyModel();
                proxy.Insert(reply, true, ref model);
                AppInitProxy.Instance.IsAutoReply = true;
                XMPPServerProxy.Instance.ChangeStatusOnly(UserState.Leaveing);
            }

            public void SetOnline()
            {
                AppInitProxy.Instance.IsAutoReply = false;
                XMPPServerProxy.Instance.ChangeStatusOnly(UserState.Online);
            }

            /// <summary>As the main window's status menu sets it (MainUserStateMediator).</summary>
            public void ChooseStatus(UserState state)
            {
                XMPPServerProxy.Instance.StatusChanged(state);
            }

            /// <summary>
            /// Loads every user's status through the status IQ, as the login does (OnLineRefreshDataHelper.LoadUserStatus),
            /// and reads the user's as the tree and the group windows read it.
            /// </summary>
            public UserState LoadStatusesAsLogin(string userNo)
            {
                UserStatusProxy.Instance.LoadUserStatus(UserStatusProxy.GetUserStatus(new string[0]));
                return UserStatusProxy.Instance.GetUserStatus(userNo).UserState;
            }

            /// <summary>Waits until the user's status, as the tree and the group windows read it, is the given one.</summary>
            public bool WaitStatus(string userNo, UserState state)
            {
                DateTime until = DateTime.Now + Wait;
                while (UserStatusProxy.Instance.GetUserStatus(userNo).UserState != state)
                {
                    if (DateTime.Now > until)
                    {
                        return false;
                    }
                    Thread.Sleep(50);
                }
                return true;
            }

        }
    }
}
