using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.ctrol;
using WelriLix.facd;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.XMPP;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.SQLite;
using Xunit;

namespace WelriLix.Tests
{
    /// <summary>
    /// Area 12's IM jobs between two online users (a notice; a group made from the member picker's choice through the program's command and proxies,
    /// against prosody with stubs/prosody's module: the program (in a domain of its own, as
    /// teacher1) and the other member's client (teacher2).
    /// </summary>
    public class GroupChatTests : IClassFixture<GroupChatTests.Servers>
    {
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(40);
        private const string Me = "teacher1";
        private const string Other = "teacher2";
        private const string Password = "group-secret";
        private readonly Servers _servers;

        public GroupChatTests(Servers servers)
        {
            _servers = servers;
        }

        /// <summary>prosody, both accounts, the program logged in as teacher1 and teacher2's own client.</summary>
        public class Servers : IDisposable
        {
            public Servers()
            {
                Prosody = new LoginTests.ModuleProsody();
                Dir = Path.Combine(Path.GetTempPath(), "welrilix-groupchat-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Dir);
                RegisterImUser(Me);
                RegisterImUser(Other);

                // The local settings need the program's base folder ending with a separator, as at
                // the program's start, so the program runs in a domain of its own that has it.
                string baseDirectory = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\') + Path.DirectorySeparatorChar;
                Domain = AppDomain.CreateDomain("groupchat", null, new AppDomainSetup { ApplicationBase = baseDirectory });
                Run = (GroupRun)Domain.CreateInstanceAndUnwrap(typeof(GroupRun).Assembly.FullName, typeof(GroupRun).FullName);
                Assert.Equal(UserLoginStatus.LoginSuccess, Run.Login(Prosody.Host, Prosody.Port, Path.Combine(Dir, "WelriLix.db")));

                OtherClient = new XmppClient();
                OtherClient.SetAddress(Prosody.Host, "admin@" + Prosody.Host, "Msg_PC", "127.0.0.1", Prosody.Port, "1001");
                var statuses = new BlockingCollection<UserLoginStatus>();
                OtherClient.UserLoginResult += (sender, e) => statuses.Add(e.Status);
                OtherClient.MessageReceived += msg => Received.Add(msg);
                OtherClient.Login(Other, Password, false);
                UserLoginStatus status;
                while (statuses.TryTake(out status, Wait) && status != UserLoginStatus.LoginSuccess)
                {
                }
                Assert.Equal(UserLoginStatus.LoginSuccess, status);
                OtherClient.ChangeStatus(UserState.Online);
                OtherClient.IsPauseReadMessage = false;
            }

            public LoginTests.ModuleProsody Prosody { get; }

            public string Dir { get; }

            public AppDomain Domain { get; }

            public GroupRun Run { get; }

            public XmppClient OtherClient { get; }

            /// <summary>The messages the other member's client received.</summary>
            public BlockingCollection<agsXMPP.protocol.client.Message> Received { get; } = new BlockingCollection<agsXMPP.protocol.client.Message>();

            /// <summary>Registers the IM account with the credential the client sends for the password, read from a first, failing login.</summary>
            private void RegisterImUser(string userNo)
            {
                var client = new XmppClient();
                client.SetAddress(Prosody.Host, "admin@" + Prosody.Host, "Msg_PC", "127.0.0.1", Prosody.Port, "1001");
                string auth = null;
                var closed = new BlockingCollection<UserLoginStatus>();
                client.Xmpp.OnWriteXml += (sender, xml) =>
                {
                    if (auth == null && xml.StartsWith("<auth"))
                    {
                        auth = xml;
                    }
                };
                client.UserLoginResult += (sender, e) => closed.Add(e.Status);
                client.Login(userNo, Password, false);
                UserLoginStatus status;
                while (closed.TryTake(out status, Wait) && status != UserLoginStatus.Close)
                {
                }
                string plain = Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Match(auth, ">([^<]+)<").Groups[1].Value));
                Prosody.RegisterUser(userNo, plain.Split('\0')[2]);
            }

            public void Dispose()
            {
                try { OtherClient.LoginOut(); } catch { }
                try { Run.LoginOut(); } catch { }
                AppDomain.Unload(Domain);
                Prosody.Dispose();
                try { Directory.Delete(Dir, true); } catch { }
            }
        }

        /// <summary>The program's side, in its own domain.</summary>
        public class GroupRun : MarshalByRefObject
        {
            public UserLoginStatus Login(string imDomain, int port, string database)
            {
                SqliteConnectionDataSource.DataSource = database;
                SQLiteHelper.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite", "WelriLix.db.sql")));

                LocalSettingProxy setting = LocalSettingProxy.GetInstance();
                AppFacde.GetInstance().RegistProxy(setting.Key, setting);
                setting.ServerDNS = imDomain;
                setting.ServerJID = "admin";
                AppFacde.GetInstance().RegistProxy(XMPPServerProxy.Instance.Key, XMPPServerProxy.Instance);
                // As App registers it at the start.
                AppFacde.GetInstance().RegistCommand("_groupMemberChanged_iq", typeof(GroupMemberChangedCommand));
                XMPPServerProxy.Instance.SetCompanyCodeInfo(new CompanyCodeInfo { LoginIp = "127.0.0.1", LoginPort = port, CompanyCode = "1001" });
                XMPPServerProxy.Instance.InitUser(new UserData { UserName = Me, PassWord = Password });
                UserProxy.Instance.CurrentUserNo = Me;
                UserProxy.Instance.LoadUserDb(new List<User>
                {
                    new User { UserNo = Me, UserName = "张三" },
                    new User { UserNo = Other, UserName = "李四" }
                });

                var statuses = new BlockingCollection<UserLoginStatus>();
                Messenger.Default.Register<UserLoginEventArgs>(this, MessengerTokenEnum.LoginStatus, e => statuses.Add(e.Status));
                XMPPServerProxy.Instance.Login(Me, Password);
                UserLoginStatus status;
                while (statuses.TryTake(out status, Wait))
                {
                    if (status == UserLoginStatus.LoginSuccess)
                    {
                        // As the login goes on: online, and the messages are read.
                        XMPPServerProxy.Instance.ChangeStatusOnly(UserState.Online);
                        XMPPServerProxy.Instance.IsReadMessage = true;
                        return status;
                    }
                    if (status == UserLoginStatus.AuthError || status == UserLoginStatus.ConnectServerError)
                    {
                        return status;
                    }
                }
                throw new TimeoutException();
            }

            /// <summary>
            /// As the member picker's confirm does for a new group. (Adding it to the program's
            /// group list, GroupFactory, holds WPF images: not under Mono.)
            /// </summary>
            public void CreateGroup(string naturalName, string member)
            {
                var args = new MemberSelectorArgs
                {
                    groupId = null,
                    member = new List<string> { member },
                    isOpenWindowAffterCreateOK = true,
                    naturalName = naturalName,
                    isGroup = true
                };
                AppFacde.GetInstance().SendNotification("_groupMemberChanged_iq", args);
            }

            /// <summary>
            /// Sends to the group as the group window does (ChatMediatorBase.SendMessage): the
            /// typed text split into its parts, encoded, sent through XMPPServerProxy as groupchat.
            /// </summary>
            public string SendGroupMessage(string group, string text)
            {
                var chatType = ChatType.GroupChat;
                var datas = CopyDataHelper.CorrectSendData(ChatProcess2.RegexTextValue(text)).ToList();
                string message = ChatProcess2.EncodeMessage(ref chatType, datas);
                return XMPPServerProxy.Instance.SendMessage(message, group, agsXMPP.protocol.client.MessageType.groupchat, false, null);
            }

            /// <summary>
            /// Sends a notice as the notice window's send does once its attachments are uploaded
            /// (NoticeSendViewModel.SendNoticeMessage; the view model itself holds WPF images, not
            /// under Mono).
            /// </summary>
            public void SendNotice(string subject, string content, string receiver, string fileId, string fileName)
            {
                var clientMessageData = new ClientMessageData
                {
                    SendName = "张三",
                    MsgType = ((int)ChatType.BroadCast).ToString(),
                    Content = content,
                    SendNo = UserProxy.Instance.CurrentUserNo,
                    Files = new List<Filevo> { new Filevo { FileId = fileId, Key = fileId, Name = fileName, Size = "2048", FileType = "0" } }
                };
                XMPPServerProxy.Instance.SendMessage(new WelriLix.Common.Request.BroadCastMessage
                {
                    subject = subject,
                    body = Newtonsoft.Json.JsonConvert.SerializeObject(clientMessageData),
                    jBroadCast = new WelriLix.Common.Request.JsonBroadCast { userList = new List<string> { receiver }, orgList = new List<string>() }
                }, true);
            }

            public void LoginOut()
            {
                XMPPServerProxy.Instance.LoginOut();
            }
        }

        private static XmppIqReturnEventArgs Ask(XmppClient client, Func<string> send)
        {
            var returns = new BlockingCollection<XmppIqReturnEventArgs>();
            XmppClient.XmppIqReturnHandel handler = (sender, e) => returns.Add(e);
            client.XmppIqReturn += handler;
            try
            {
                string id = send();
                XmppIqReturnEventArgs e;
                while (returns.TryTake(out e, Wait))
                {
                    if (e.IqId == id)
                    {
                        return e;
                    }
                }
                throw new TimeoutException("no XmppIqReturn for " + id);
            }
            finally
            {
                client.XmppIqReturn -= handler;
            }
        }

        /// <summary>The group of that name in the other member's group list, once the server made it.</summary>
        private WelriLix.Common.Receive.Group MadeGroup(string naturalName)
        {
            WelriLix.Common.Receive.Group made = null;
            DateTime until = DateTime.Now + Wait;
            while (made == null && DateTime.Now < until)
            {
                XmppIqReturnEventArgs list = Ask(_servers.OtherClient, () => _servers.OtherClient.GetGroupInfo());
                Assert.Equal(IqReceiveStatus.Success, list.Status);
                made = ((JsonUserGroup)list.UserState).LstGroup?.FirstOrDefault(g => g.NaturalName == naturalName);
                if (made == null)
                {
                    Thread.Sleep(200);
                }
            }
            Assert.NotNull(made);
            return made;
        }

        [Fact]
        public void AGroupMadeFromThePickedMembersIsInTheOtherMembersGroupList()
        {
            _servers.Run.CreateGroup("初一数学组", Other);

            var made = MadeGroup("初一数学组");
            string group = made.GroupName;
            Assert.StartsWith("group_", group);
        }

        [Fact]
        public void AGroupMessageReachesTheOtherMember()
        {
            _servers.Run.CreateGroup("初二语文组", Other);
            string group = MadeGroup("初二语文组").GroupName;

            string msgId = _servers.Run.SendGroupMessage(group, "明天交作业");

            agsXMPP.protocol.client.Message received;
            while (_servers.Received.TryTake(out received, Wait))
            {
                if (received.Id == msgId)
                {
                    // From the group's room, as its sender, with the text.
                    Assert.Equal(agsXMPP.protocol.client.MessageType.groupchat, received.Type);
                    Assert.Equal(group, received.From.User);
                    Assert.Equal(Me, received.From.Resource);
                    Assert.Equal("明天交作业", ChatProcess2.GetMessageData(received.Body).Content);
                    return;
                }
            }
            throw new TimeoutException("the group message did not arrive");
        }

        [Fact]
        public void ANoticeReachesItsReceiverWithItsAttachment()
        {
            string fileId = Guid.NewGuid().ToString("N");
            _servers.Run.SendNotice("期末考试安排", "请查看附件", Other, fileId, "考试安排.docx");

            agsXMPP.protocol.client.Message received;
            while (_servers.Received.TryTake(out received, Wait))
            {
                if (received.Subject == "期末考试安排")
                {
                    ClientMessageData data = ChatProcess2.GetMessageData(received.Body);
                    Assert.Equal(Me, received.From.User);
                    Assert.Equal("请查看附件", data.Content);
                    Filevo file = Assert.Single(data.Files);
                    Assert.Equal(fileId, file.FileId);
                    Assert.Equal("考试安排.docx", file.Name);
                    return;
                }
            }
            throw new TimeoutException("the notice did not arrive");
        }
    }
}
