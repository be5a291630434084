/*
 * Drives single clients through register, login and logout, and pairs of clients through chat and
 * presence, against the XMPP server started by the nested fixture. Login results are queued from
 * the UserLoginResult event. Next then waits for one of the named statuses and drops the rest. Two
 * tests cut a client timeout to 500 ms, so the timeout path shows up well inside Wait.
 */
using System;
using System.Collections.Concurrent;
using agsXMPP.protocol.client;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.PlainObject.Enum;
using TestShared;
using Xunit;

namespace WelriLix.agsXMPPNet.Tests
{
    /// <summary>
    /// XmppClient as the program's XMPPServerProxy drives it (SetAddress, Login, ChangeStatus,
    /// SendMessage, LoginOut), against prosody on loopback. Each client keeps its worker threads
    /// for the life of the process (they are background threads), so every wait is bounded.
    /// </summary>
    public class XmppClientTests : IClassFixture<XmppClientTests.Prosody>
    {
        /// <summary>
        /// Bounds each single take from a queue. The 500 ms client timeouts set below finish well
        /// inside it.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);
        private readonly Prosody _prosody;

        public XmppClientTests(Prosody prosody)
        {
            _prosody = prosody;
        }

        /// <summary>The shared fixture with its default host (xunit wants a single constructor).</summary>
        public class Prosody : ProsodyFixture
        {
        }

        private XmppClient NewClient()
        {
            var client = new XmppClient();
            client.SetAddress(_prosody.Host, "admin@" + _prosody.Host, "Msg_PC", "127.0.0.1", _prosody.Port, "C01");
            return client;
        }

        private static string NewUser()
        {
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        private static BlockingCollection<UserLoginEventArgs> LoginResults(XmppClient client)
        {
            var results = new BlockingCollection<UserLoginEventArgs>();
            // Must be attached before Login or LoginOut, since results raised earlier are never
            // queued.
            client.UserLoginResult += (sender, e) => results.Add(e);
            return results;
        }

        private static UserLoginEventArgs Next(BlockingCollection<UserLoginEventArgs> results, params UserLoginStatus[] statuses)
        {
            UserLoginEventArgs e;
            while (results.TryTake(out e, Wait))
            {
                // Any status outside the requested set is dropped, and the wait restarts with a
                // fresh Wait.
                if (Array.IndexOf(statuses, e.Status) >= 0)
                {
                    return e;
                }
            }
            throw new TimeoutException("no login result " + string.Join("/", statuses));
        }

        private void Register(XmppClient client, string user, string password)
        {
            XmppClientHelpers.Register(_prosody, client, user, password, Wait);
        }

        /// <summary>A registered user logged in and available, reading messages, as after the program's login.</summary>
        private XmppClient Online(string user)
        {
            var client = NewClient();
            Register(client, user, "pw-" + user);
            // Logs in on the same client that registered the account.
            return XmppClientHelpers.LogIn(client, user, "pw-" + user, Wait);
        }

        [Fact]
        public void ARegisteredUserLogsInAndOut()
        {
            string user = NewUser();
            var client = NewClient();
            Register(client, user, "secret");
            var results = LoginResults(client);

            client.Login(user, "secret", false);
            // Waits for either outcome, so a failed login shows up as the wrong status instead of
            // a timeout.
            UserLoginEventArgs login = Next(results, UserLoginStatus.LoginSuccess, UserLoginStatus.AuthError);
            Assert.Equal(UserLoginStatus.LoginSuccess, login.Status);
            // param carries the user name that logged in.
            Assert.Equal(user, login.param);
            Assert.True(client.IsConnected());

            client.LoginOut();
            // LoginOut reports Close on the same event, and after that IsConnected is false.
            Assert.Equal(UserLoginStatus.Close, Next(results, UserLoginStatus.Close).Status);
            Assert.False(client.IsConnected());
        }

        [Fact]
        public void AWrongPasswordGivesTheLoginError()
        {
            string user = NewUser();
            var client = NewClient();
            Register(client, user, "secret");
            var results = LoginResults(client);

            client.Login(user, "not-the-password", false);

            Assert.Equal(UserLoginStatus.AuthError, Next(results, UserLoginStatus.LoginSuccess, UserLoginStatus.AuthError).Status);
            // A failed authentication leaves the client disconnected.
            Assert.False(client.IsConnected());
        }

        [Fact]
        public void ARequestTheServerLeavesUnansweredIsReportedAsTimedOutWithItsId()
        {
            XmppClient client = Online(NewUser());
            // At 500 ms, the unanswered request times out long before Wait runs out.
            client.TimeoutSendIq = 500;
            var returns = new BlockingCollection<XmppIqReturnEventArgs>();
            client.XmppIqReturn += (sender, e) => returns.Add(e);

            // The returned id is what the later timeout event must carry, along with the
            // GetInitData type and a TimeOut status.
            string id = client.GetUserInitialData();

            XmppIqReturnEventArgs result;
            Assert.True(returns.TryTake(out result, Wait), "no XmppIqReturn");
            Assert.Equal(id, result.IqId);
            Assert.Equal(IqReqReturnType.GetInitData, result.IqType);
            Assert.Equal(IqReceiveStatus.TimeOut, result.Status);
            client.LoginOut();
        }

        [Fact]
        public void AChatMessageReachesTheOtherClientWithItsBodyAndEndsTimedOutWithoutAReceipt()
        {
            string alice = NewUser(), bob = NewUser();
            XmppClient a = Online(alice), b = Online(bob);
            var received = new BlockingCollection<Message>();
            b.MessageReceived += m => received.Add(m);
            // Shortened so the missing receipt turns into a TimeOut within Wait.
            a.TimeoutSendMessage = 500;
            var receipts = new BlockingCollection<MessageReceiptEventArgs>();
            a.MessageReceipted += e => receipts.Add(e);

            var model = a.SendMessage("hello " + bob, bob, MessageType.chat, false, null);

            Message msg;
            // Messages without a body are skipped until the chat message arrives.
            do
            {
                Assert.True(received.TryTake(out msg, Wait), "no message");
            }
            while (msg.Body == null);
            Assert.Equal("hello " + bob, msg.Body);
            Assert.Equal(alice, msg.From.User);
            // The stanza id bob sees equals the MsgId the sender assigned, and receipts are
            // matched on that id.
            Assert.Equal(model.MsgId, msg.Id);
            // prosody sends no vendor receipt, so the tracked message ends as timed out
            MessageReceiptEventArgs receipt;
            Assert.True(receipts.TryTake(out receipt, Wait), "no receipt event");
            Assert.Equal(model.MsgId, receipt.MsgId);
            Assert.Equal(MessageSendStatus.TimeOut, receipt.SendStatus);
            Assert.Same(model, receipt.SrcUserState);
            a.LoginOut();
            b.LoginOut();
        }

        [Fact]
        public void AStatusChangeReachesTheOtherAsPresence()
        {
            string alice = NewUser(), bob = NewUser();
            XmppClient a = Online(alice), b = Online(bob);
            var atA = new BlockingCollection<Presence>();
            var atB = new BlockingCollection<Presence>();
            a.PresenceReceived += p => atA.Add(p);
            b.PresenceReceived += p => atB.Add(p);

            // bob subscribes to alice's presence and alice approves (roster setup on the server)
            b.Xmpp.Send("<presence to='" + alice + "@" + _prosody.Host + "' type='subscribe'/>");
            // alice must see bob's subscribe before approving, so her other presences, such as
            // availability, are skipped.
            Presence p1;
            do
            {
                Assert.True(atA.TryTake(out p1, Wait), "no subscription request");
            }
            while (p1.Type != PresenceType.subscribe);
            // This approval is what lets the server forward alice's later presence changes to bob.
            a.Xmpp.Send("<presence to='" + bob + "@" + _prosody.Host + "' type='subscribed'/>");

            a.ChangeStatus(UserState.Busy);

            // Loops past presences that have no sender, that come from someone else, or that do
            // not show dnd, until alice's busy presence arrives.
            Presence p2;
            do
            {
                Assert.True(atB.TryTake(out p2, Wait), "no busy presence");
            }
            while (p2.From == null || p2.From.User != alice || p2.Show != ShowType.dnd);
            // Besides the dnd show, the presence status text must equal the program's
            // UserStatus.Busy value.
            Assert.Equal(WelriLix.Common.UserStatus.Busy, p2.Status);
            a.LoginOut();
            b.LoginOut();
        }
    }
}
