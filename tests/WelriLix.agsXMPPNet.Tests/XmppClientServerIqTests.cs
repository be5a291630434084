/*
 * Runs the client's request methods against a live XMPP server and checks the parsed reply each
 * one returns in XmppIqReturnEventArgs. Every test makes fresh random users, so tests can share
 * one server fixture without seeing each other's accounts or messages. Requests go through Ask,
 * which waits for the reply. Pushed messages, revokes and receipts are collected from client
 * events into blocking queues, and Next takes from those queues, skipping any item that does not
 * match. Tests log their clients out at the end.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using agsXMPP.protocol.client;
using Newtonsoft.Json.Linq;
using TestShared;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.XMPP.Json.ChatHistory;
using WelriLix.PlainObject.XMPP.Json.Group;
using Xunit;

namespace WelriLix.agsXMPPNet.Tests
{
    /// <summary>
    /// XmppClient's own requests (groups, organisation, user info, offline messages, chat history,
    /// revoke, receipts) as the program's XMPPServerProxy sends them, answered by prosody on
    /// loopback with stubs/prosody/mod_jalneza.lua and its jalneza-data.json.
    /// </summary>
    public class XmppClientServerIqTests : IClassFixture<ModuleProsodyFixture>
    {
        /// <summary>
        /// Bounds each single take in Next, not the whole search, so a steady stream of
        /// non-matching items can stretch the total wait past 20 seconds.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        private readonly ModuleProsodyFixture _prosody;

        public XmppClientServerIqTests(ModuleProsodyFixture prosody)
        {
            _prosody = prosody;
        }

        private XmppClient NewClient()
        {
            var client = new XmppClient();
            client.SetAddress(_prosody.Host, "admin@" + _prosody.Host, "Msg_PC", "127.0.0.1", _prosody.Port, "C01");
            return client;
        }

        private static string NewUser()
        {
            // Takes the first 10 hex digits of a new Guid after a "u", giving an 11-character name
            // such as u3f9a1c0b7e that no other test will reuse.
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private void Register(string user)
        {
            // Registers through a client used only for this step. The password is built from the
            // user name, so Login can rebuild it without storing it.
            XmppClientHelpers.Register(_prosody, NewClient(), user, "pw-" + user, Wait);
        }

        /// <summary>A registered user logged in and available, reading messages, as after the program's login.</summary>
        private XmppClient Login(string user)
        {
            return XmppClientHelpers.LogIn(NewClient(), user, "pw-" + user, Wait);
        }

        private XmppClient Online(string user)
        {
            // Register must come first, so the account exists when Login authenticates.
            Register(user);
            return Login(user);
        }

        private static XmppIqReturnEventArgs Ask(XmppClient client, Func<string> send)
        {
            // The request is passed as a delegate, so the helper can run it itself. The returned
            // event carries the status and the parsed reply in UserState.
            return XmppClientHelpers.Ask(client, send, Wait);
        }

        private static T Next<T>(BlockingCollection<T> items, Func<T, bool> match, string what)
        {
            T item;
            // Takes items in arrival order and drops any that do not match. A skipped item is gone
            // for later calls on the same collection.
            while (items.TryTake(out item, Wait))
            {
                if (match(item))
                {
                    return item;
                }
            }
            // Reached only when no item arrived within one Wait. The text names what was awaited,
            // for example "no receipt".
            throw new TimeoutException("no " + what);
        }

        private static BlockingCollection<Message> Messages(XmppClient client)
        {
            var received = new BlockingCollection<Message>();
            // The handler only sees events raised after it is attached, which is why tests call
            // Messages and Receipts before they send anything.
            client.MessageReceived += m => received.Add(m);
            return received;
        }

        private static BlockingCollection<MessageReceiptEventArgs> Receipts(XmppClient client)
        {
            var receipts = new BlockingCollection<MessageReceiptEventArgs>();
            client.MessageReceipted += e => receipts.Add(e);
            return receipts;
        }

        /// <summary>Sends a chat message and waits for its receipt.</summary>
        private static MessageReceiptEventArgs SendChat(XmppClient from, BlockingCollection<MessageReceiptEventArgs> receipts, string text, string to)
        {
            var sent = from.SendMessage(text, to, MessageType.chat, false, null);
            // Matches on MsgId, because receipts for other messages from the same client can land
            // in the same collection.
            return Next(receipts, r => r.MsgId == sent.MsgId, "receipt");
        }

        private static string CreateGroup(XmppClient client, params string[] members)
        {
            // GroupName is left empty, and GroupType 1 is paired with GroupDbType.Group. The name
            // the later calls use comes back from the server.
            var model = new JsonCreateGroup { GroupName = string.Empty, NaturalName = "Maths", Subject = "Term plan", Desc = "Year 7", GroupType = 1, MemberList = members.ToList() };
            XmppIqReturnEventArgs created = Ask(client, () => client.CreateGroup(model, GroupDbType.Group));
            Assert.Equal(IqReceiveStatus.Success, created.Status);
            // UserState holds the agsXMPP group element. Its Resp text is JSON, and its groupName
            // field is the id every later group request for this group uses.
            return (string)JObject.Parse(((agsXMPP.protocol.iq.group.Group)created.UserState).Resp)["groupName"];
        }

        [Fact]
        public void AProjectGroupComesBackInTheProjectGroupList()
        {
            string alice = NewUser();
            XmppClient a = Online(alice);
            // Type 3 under GroupDbType.Discuss, unlike CreateGroup's type 1 under
            // GroupDbType.Group. The test expects this kind to appear in GetProjectGroupInfo's
            // list.
            var model = new JsonCreateGroup { GroupName = string.Empty, NaturalName = "Bridge", Subject = "Build", Desc = "Year 8", GroupType = 3, MemberList = new List<string>() };
            var created = (agsXMPP.protocol.iq.group.Group)Ask(a, () => a.CreateGroup(model, GroupDbType.Discuss)).UserState;
            string group = (string)JObject.Parse(created.Resp)["groupName"];

            XmppIqReturnEventArgs list = Ask(a, () => a.GetProjectGroupInfo());

            Assert.Equal(IqReceiveStatus.Success, list.Status);
            // The group is matched by the returned groupName, not by its natural name, and Single
            // also proves it is listed exactly once.
            Assert.Equal("Bridge", Assert.Single(((JsonUserGroup)list.UserState).LstGroup, x => x.GroupName == group).NaturalName);
            a.LoginOut();
        }

        [Fact]
        public void AGroupCreatedWithAMemberAddedComesBackInTheGroupList()
        {
            string alice = NewUser(), bob = NewUser();
            XmppClient a = Online(alice);

            string group = CreateGroup(a);
            // bob is never registered or logged in. He is added by bare user name, yet the member
            // list keys him by the full JID user@host.
            Assert.Equal(IqReceiveStatus.Success, Ask(a, () => a.GoupAddUser(group, new List<string> { bob })).Status);
            XmppIqReturnEventArgs list = Ask(a, () => a.GetGroupInfo());

            Assert.Equal(IqReceiveStatus.Success, list.Status);
            var groups = (JsonUserGroup)list.UserState;
            var g = Assert.Single(groups.LstGroup, x => x.GroupName == group);
            Assert.Equal("Maths", g.NaturalName);
            Assert.Equal("Term plan", g.Subject);
            // Reduces the group's members to a map from JID to role. ToDictionary throws if the
            // same JID is listed twice for the group.
            var members = groups.LstMember.Where(m => m.GroupName == group).ToDictionary(m => m.Jid, m => m.UserRole);
            Assert.Equal(GroupUserRole.Create, members[alice + "@" + _prosody.Host]);
            Assert.Equal(GroupUserRole.User, members[bob + "@" + _prosody.Host]);
            a.LoginOut();
        }

        [Fact]
        public void TheCreatorDismissesAGroup()
        {
            string alice = NewUser(), bob = NewUser();
            XmppClient a = Online(alice), b = Online(bob);
            string group = CreateGroup(a, bob);

            XmppIqReturnEventArgs byCreator = Ask(a, () => a.GroupDismiss(group));

            // GroupDismiss reports success as the string "200" in UserState rather than as a typed
            // status.
            Assert.Equal("200", byCreator.UserState);
            // Checked from bob's side, as a member other than the creator, so the dismissal must
            // have changed the groups the server lists for him.
            Assert.DoesNotContain(((JsonUserGroup)Ask(b, () => b.GetGroupInfo()).UserState).LstGroup, g => g.GroupName == group);
            a.LoginOut();
            b.LoginOut();
        }

        [Fact]
        public void TheOrganisationTreeHoldsTheDataFilesOrgsWithTheAccountsAndTheirRelations()
        {
            // Uses the fixed name teacher1 instead of NewUser, because the expected org, display
            // name and relation for teacher1 come from the server's data file.
            XmppClient t = Online("teacher1");

            // An empty string is passed, and the whole tree, with its orgs, users and relations,
            // is expected back.
            XmppIqReturnEventArgs tree = Ask(t, () => t.GetOrganInfo(string.Empty));

            Assert.Equal(IqReceiveStatus.Success, tree.Status);
            var org = (JsonOrganizaion)tree.UserState;
            Assert.Equal("org_school", Assert.Single(org.LstOrgan, o => o.OrgNo == "org_teaching").ParentOrgNo);
            Assert.Equal("Teacher One", Assert.Single(org.LstUser, u => u.UserNo == "teacher1").UserName);
            Assert.Contains(org.LstRel, r => r.UserNo == "teacher1" && r.OrgNo == "org_teaching");
            Assert.False(string.IsNullOrEmpty(org.ServerTime));
            t.LoginOut();
        }

        [Fact]
        public void AUsersInfoIsReadAndTheSignatureChangeIsSeenInTheNextRead()
        {
            string alice = NewUser();
            XmppClient a = Online(alice);

            // UserState is a List<User>. Single fails if the server returns no user or more than
            // one for the single name asked.
            User before = Assert.Single((List<User>)Ask(a, () => a.GetUserInfo(new[] { alice }, true)).UserState);
            XmppIqReturnEventArgs update = Ask(a, () => a.UpdateUserSigature("Out on a field trip"));
            User after = Assert.Single((List<User>)Ask(a, () => a.GetUserInfo(new[] { alice }, true)).UserState);

            Assert.Equal(alice, before.UserNo);
            // A new account reads back an empty signature, not null.
            Assert.Equal(string.Empty, before.Sigature);
            Assert.Equal(IqReceiveStatus.Success, update.Status);
            // The update's UserState echoes the new signature text.
            Assert.Equal("Out on a field trip", update.UserState);
            Assert.Equal("Out on a field trip", after.Sigature);
            a.LoginOut();
        }

        [Fact]
        public void AMessageToAnOfflineUserComesBackThroughTheOfflineMessagesAtTheirNextLogin()
        {
            string alice = NewUser(), bob = NewUser();
            XmppClient a = Online(alice);
            // bob is only registered, not logged in, so the message has to be held for him until
            // his next login.
            Register(bob);
            var receipts = Receipts(a);

            // The receipt reports Success while bob is still offline. The sender's success does
            // not wait for the receiver to be online.
            Assert.Equal(MessageSendStatus.Success, SendChat(a, receipts, "see you tomorrow", bob).SendStatus);
            XmppClient b = Login(bob);
            // Passes 100, and exactly one stored message is expected back.
            XmppIqReturnEventArgs first = Ask(b, () => b.GetOffLineMessage(100));

            Assert.Equal(IqReceiveStatus.Success, first.Status);
            OfflineMessage m = Assert.Single(((JsonOfflineMessage)first.UserState).MessageList);
            // from and Recipient hold bare user names, without "@host".
            Assert.Equal(alice, m.from);
            Assert.Equal(bob, m.Recipient);
            Assert.Equal("see you tomorrow", m.Body);
            Assert.Equal("chat", m.Type);
            a.LoginOut();
            b.LoginOut();
        }

        [Fact]
        public void ChatHistoryReturnsTheMessagesExchanged()
        {
            string alice = NewUser(), bob = NewUser();
            XmppClient a = Online(alice), b = Online(bob);
            var atA = Messages(a);
            var atB = Messages(b);

            a.SendMessage("question", bob, MessageType.chat, false, null);
            // Each message is awaited at its receiver before the next send, so both are stored
            // before the history is read.
            Next(atB, m => m.Body == "question", "question");
            b.SendMessage("answer", alice, MessageType.chat, false, null);
            Next(atA, m => m.Body == "answer", "answer");
            // Asks for the chat with bob, passing 10 and null.
            XmppIqReturnEventArgs history = Ask(a, () => a.GetChatHistory(MessageType.chat, bob, 10, null));

            Assert.Equal(IqReceiveStatus.Success, history.Status);
            // Sorts by body because the history's own order is not asserted. After sorting,
            // "answer" (from bob) comes before "question" (from alice).
            var items = ((List<JsonChatHistoryInfo>)history.UserState).OrderBy(i => i.body).ToList();
            Assert.Equal(new[] { "answer", "question" }, items.Select(i => i.body));
            Assert.Equal(new[] { bob, alice }, items.Select(i => i.from));
            a.LoginOut();
            b.LoginOut();
        }

        [Fact]
        public void ARevokeReachesTheOtherSide()
        {
            string alice = NewUser(), bob = NewUser();
            XmppClient a = Online(alice), b = Online(bob);
            var atB = Messages(b);
            var receipts = Receipts(a);
            // The receipt's UserState string is passed into the revoke together with the MsgId.
            MessageReceiptEventArgs sent = SendChat(a, receipts, "wrong window", bob);
            // bob must hold the message before the revoke is sent, so the revoke cannot overtake
            // it.
            Next(atB, m => m.Body == "wrong window", "message");

            XmppIqReturnEventArgs revoke = Ask(a, () => a.RevokeMessage(bob, sent.MsgId, MessageType.chat, (string)sent.UserState));
            // The revoke reaches bob as a Message with its Revoke part set. Its ChatId names the
            // sender, alice.
            Message unmark = Next(atB, m => m.Revoke != null, "revoke");

            Assert.Equal(IqReceiveStatus.Success, revoke.Status);
            Assert.Equal(alice, unmark.Revoke.ChatId);
            Assert.Equal(sent.MsgId, unmark.Revoke.MsgId);
            Assert.Equal(MessageType.chat, unmark.Revoke.Type);
            a.LoginOut();
            b.LoginOut();
        }

        [Fact]
        public void ASentMessageReachesTheOtherSideAndGetsAReceipt()
        {
            string alice = NewUser(), bob = NewUser();
            XmppClient a = Online(alice), b = Online(bob);
            var atB = Messages(b);
            var receipts = Receipts(a);

            var sent = a.SendMessage("hello", bob, MessageType.chat, false, null);
            // The receipt and bob's copy come through separate collections, so their arrival order
            // does not matter.
            MessageReceiptEventArgs receipt = Next(receipts, r => r.MsgId == sent.MsgId, "receipt");
            Next(atB, x => x.Body == "hello", "message");

            Assert.Equal(MessageSendStatus.Success, receipt.SendStatus);
            // Same checks reference identity: the receipt carries the very object that SendMessage
            // returned.
            Assert.Same(sent, receipt.SrcUserState);
            a.LoginOut();
            b.LoginOut();
        }
    }
}
