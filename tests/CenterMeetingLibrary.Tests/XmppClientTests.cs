/*
 * Integration tests for XmppClient against two ProsodyFixture servers: one shows real Jids in
 * rooms and one does not. Connect wires every client event to a text line such as "add bob" or
 * "group bob: hello all" in a RoomMember's Events. Each test then waits for the lines it expects.
 * Every client made is kept in a list and disposed after the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CenterMeetingLibrary;
using TestShared;
using WelriLix.PlainObject.Enum;
using Xunit;

namespace CenterMeetingLibrary.Tests
{
    /// <summary>Prosody with two meeting users; rooms show their occupants' real Jids.</summary>
    public class MeetingProsody : ProsodyFixture
    {
        public MeetingProsody() : base("localhost", extraMuc: "muc_room_default_public_jids = true")
        {
            RegisterUser("alice", "alice-pw");
            RegisterUser("bob", "bob-pw");
        }
    }

    /// <summary>Prosody with the same users; rooms show real Jids to moderators only.</summary>
    public class SemiAnonymousProsody : ProsodyFixture
    {
        public SemiAnonymousProsody()
        {
            RegisterUser("alice", "alice-pw");
            RegisterUser("bob", "bob-pw");
        }
    }

    public class XmppClientTests : IClassFixture<MeetingProsody>, IClassFixture<SemiAnonymousProsody>, IDisposable
    {
        private readonly MeetingProsody _prosody;
        private readonly SemiAnonymousProsody _semiAnonymous;
        /// <summary>
        /// Holds every client Connect creates, so Dispose can close them all even when an assertion
        /// stops a test partway through.
        /// </summary>
        private readonly List<XmppClient> _clients = new List<XmppClient>();

        public XmppClientTests(MeetingProsody prosody, SemiAnonymousProsody semiAnonymous)
        {
            _prosody = prosody;
            _semiAnonymous = semiAnonymous;
        }

        public void Dispose()
        {
            _clients.ForEach(c => c.Dispose());
        }

        /// <summary>
        /// Builds a client for one room, records its events as text lines, and starts the login.
        /// The outcome arrives later as a "login ..." line, so callers must WaitFor it before
        /// entering the room. Without a prosody argument, the server that shows real Jids is used.
        /// </summary>
        private RoomMember Connect(string room, string user, string password, ProsodyFixture prosody = null)
        {
            prosody = prosody ?? _prosody;
            var m = new RoomMember { Client = new XmppClient(room) };
            // The socket goes to the loopback address, while Server carries the host name the
            // fixture was started with.
            m.Client.ServerAddress = "127.0.0.1";
            m.Client.Server = prosody.Host;
            m.Client.Port = prosody.Port;
            // The handlers are attached before Login so that no early event is missed.
            m.Client.OnLoginResult += s => m.Events.Add("login " + s);
            m.Client.OnAddUser += u => m.Events.Add("add " + u);
            m.Client.OnAddUserCompleted += () => m.Events.Add("added self");
            m.Client.OnRemoveUser += u => m.Events.Add("remove " + u);
            m.Client.OnMessage += (from, text, isPrivate) => m.Events.Add((isPrivate ? "private " : "group ") + from + ": " + text);
            m.Client.OnUpdateSubject += s => m.Events.Add("subject " + s);
            _clients.Add(m.Client);
            m.Client.Login(user, password);
            return m;
        }

        /// <summary>Alice logs in and creates the room, then Bob enters it.</summary>
        private Tuple<RoomMember, RoomMember> OpenRoom()
        {
            // A fresh eight-character hex room name on each call keeps tests that share one server
            // from seeing each other's occupants.
            var room = "room" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var alice = Connect(room, "alice", "alice-pw");
            Assert.True(alice.WaitFor("login " + UserLoginStatus.LoginSuccess));
            alice.Client.EnterRoom();
            // Alice must be fully inside the room before Bob is connected.
            Assert.True(alice.WaitFor("added self"));

            var bob = Connect(room, "bob", "bob-pw");
            Assert.True(bob.WaitFor("login " + UserLoginStatus.LoginSuccess));
            bob.Client.EnterRoom();
            // Before the room is handed to a test, Bob must have seen Alice, himself and his own
            // entry complete, and Alice must have seen Bob arrive.
            Assert.True(bob.WaitFor("add alice"));
            Assert.True(bob.WaitFor("add bob"));
            Assert.True(bob.WaitFor("added self"));
            Assert.True(alice.WaitFor("add bob"));
            return Tuple.Create(alice, bob);
        }

        [Fact]
        public void GroupMessageArrivesWithItsText()
        {
            var room = OpenRoom();
            room.Item2.Client.SendMessage("hello all");
            Assert.True(room.Item1.WaitFor("group bob: hello all"));
        }

        [Fact]
        public void PrivateMessageArrivesOnlyAsPrivate()
        {
            var room = OpenRoom();
            room.Item1.Client.SendPrivateMessage("just you", "bob");
            Assert.True(room.Item2.WaitFor("private alice: just you"));
        }

        [Fact]
        public void SubjectChangeArrives()
        {
            var room = OpenRoom();
            room.Item1.Client.UpdateSubject("Quarterly plan");
            Assert.True(room.Item2.WaitFor("subject Quarterly plan"));
        }

        [Fact]
        public void LeavingRaisesRemoveUser()
        {
            var room = OpenRoom();
            room.Item2.Client.LeaveRoom();
            Assert.True(room.Item1.WaitFor("remove bob"));
        }

        [Fact]
        public void WithoutRealJidsOccupantsAreNamedByTheirNick()
        {
            // This repeats OpenRoom's steps by hand on the server without real Jids. It checks
            // that arrivals and departures still come as "add alice" and "remove alice".
            var room = "room" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var alice = Connect(room, "alice", "alice-pw", _semiAnonymous);
            Assert.True(alice.WaitFor("login " + UserLoginStatus.LoginSuccess));
            alice.Client.EnterRoom();
            Assert.True(alice.WaitFor("added self"));
            var bob = Connect(room, "bob", "bob-pw", _semiAnonymous);
            Assert.True(bob.WaitFor("login " + UserLoginStatus.LoginSuccess));
            bob.Client.EnterRoom();
            Assert.True(bob.WaitFor("add alice"));

            alice.Client.LeaveRoom();
            Assert.True(bob.WaitFor("remove alice"));
        }

        [Fact]
        public void WrongPasswordGivesAuthError()
        {
            var m = Connect("anyroom", "alice", "wrong");
            // Wrong credentials come back through the same login event, carrying AuthError instead
            // of LoginSuccess.
            Assert.True(m.WaitFor("login " + UserLoginStatus.AuthError));
        }
    }
}
