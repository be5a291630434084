using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CenterMeetingLibrary;
using ManageLiteAV;
using TestShared;
using WelriLix.Common;
using WelriLix.Common.Common.Meeting;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.proxys;
using WelriLix.Services;
using WelriLix.SQLite;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using Xunit;

namespace WelriLix.Tests
{
    /// <summary>
    /// A scheduled meeting's room on the IM server (prosody with its muc) and its video meeting over the SDK stand-in,
    /// logged in to the platform stand-in as the login page does.
    /// </summary>
    public class MeetingRoomTests : IClassFixture<MeetingRoomTests.Servers>, IDisposable
    {
        private const string UserNo = "teacher1";
        private readonly Servers _servers;
        private readonly List<XmppClient> _clients = new List<XmppClient>();

        public MeetingRoomTests(Servers servers)
        {
            _servers = servers;
            servers.LogIn();
        }

        public void Dispose()
        {
            _clients.ForEach(c => c.Dispose());
        }

        /// <summary>The platform stand-in with the meeting's accounts, and prosody with their IM accounts.</summary>
        public class Servers : MeetingServiceTests.Platform
        {
            public Servers()
            {
                // The user's database, as a login creates it (the chat reads the user's font from it).
                SqliteConnectionDataSource.DataSource = Path.Combine(Dir, "user.db");
                SQLiteHelper.ExecuteNonQuery(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite", "WelriLix.db.sql")));
                Prosody = new ProsodyFixture("localhost", extraMuc: "muc_room_default_public_jids = true");
                Prosody.RegisterUser(UserNo, "im-1");
            }

            public ProsodyFixture Prosody { get; }

            /// <summary>Logs in as the login page does and points the meetings at the stand-ins.</summary>
            public override void LogIn()
            {
                base.LogIn();
                UserProxy.Instance.CurrentUserNo = UserNo;
                XMPPServerProxy.Instance.SetCompanyCodeInfo(new WelriLix.PlainObject.MvcModel.CompanyCodeInfo { Code = "1001", CompanyName = "School" });
                CenterMeetingConnection.Helper.Meeting_Live_Address = Server.BaseAddress + "live/";
                CenterMeetingConnection.CenterImAddress = "127.0.0.1";
                CenterMeetingConnection.CenterImServer = Prosody.Host;
                CenterMeetingConnection.CenterImPort = Prosody.Port;
            }

            public override void Dispose()
            {
                Prosody.Dispose();
                base.Dispose();
            }
        }

        private static string Schedule()
        {
            var scheduled = new MeetingService().ScheduleMeeting(new ScheduleMeetingInfo
            {
                Subject = "视频例会",
                MeetingStartTime = "2026-12-14 09:00:00",
                MeetingEndTime = "2026-12-14 10:00:00",
                MeetingType = MeetingFromType.VideoMeeging,
                Presenter = UserNo,
                Members = new List<string> { UserNo, "lisi" }
            });
            Assert.Equal(0, scheduled.Status);
            return scheduled.Result.ToString();
        }

        /// <summary>Logs a member in through the meetings' client (the app's IM settings) and enters the room.</summary>
        private RoomMember Enter(string roomNo, string user, string password)
        {
            var m = new RoomMember { Client = CenterMeetingConnection.CreateXmppClient(roomNo) };
            _clients.Add(m.Client);
            m.Client.OnLoginResult += s => m.Events.Add("login " + s);
            m.Client.OnAddUserCompleted += () => m.Events.Add("added self");
            m.Client.Login(user, password);
            Assert.True(m.WaitFor("login " + UserLoginStatus.LoginSuccess));
            m.Client.EnterRoom();
            Assert.True(m.WaitFor("added self"));
            return m;
        }

        [Fact]
        public void TheScheduledMeetingsRoomOpensWithTheAppsIMSettings()
        {
            string meetingId = Schedule();
            MeetingInfo meeting = new MeetingService().GetMeetingInfo(meetingId, 0).Result;
            Assert.False(string.IsNullOrEmpty(meeting.RoomNo));

            Enter(meeting.RoomNo, UserNo, "im-1");
        }

        [Fact]
        public void EnteringARunningVideoMeetingSignsTheUserIn()
        {
            string meetingId = Schedule();
            var service = new MeetingService();
            Assert.True(service.StartMeeting(meetingId, new List<string> { UserNo }));

            VideoMeetingVModel model = Task.Run(() => new VideoMeetingVModel(meetingId, false)).Result;
            model.LoadedData();
            // Entering signs the user in: the meeting's sign-in list, empty until then, gets the user.
            Assert.True(SpinWait.SpinUntil(() => service.GetSignUsers(meetingId, 0, 100).Result.Content.Any(u => u.GetId() == UserNo), TimeSpan.FromSeconds(15)));
        }

        [Fact]
        public void ThePresenterEntersTheVideoMeetingToSpeakAndLeavesItWhenTheMeetingEnds()
        {
            string meetingId = Schedule();
            // Made off the test's context, so the model runs its work inline. Loading ends, after the SDK is ready,
            // in the attendee list (MeetingUserControlModel), whose items hold WPF images and so don't load under Mono.
            VideoMeetingVModel model = Task.Run(() => new VideoMeetingVModel(meetingId, false)).Result;

            // Loading the meeting readies the SDK (the meeting is not started yet).
            model.LoadedData();
            Assert.True(SpinWait.SpinUntil(() => model.IsPresenter && TXTRTCHelper.mTRTCCloud != null, TimeSpan.FromSeconds(15)));
            ITRTCCloud cloud = TXTRTCHelper.mTRTCCloud;

            // The meeting starts: the presenter watches, then speaks from the room.
            model.ReceiveStartMeeting();
            Assert.True(SpinWait.SpinUntil(() => model.MeetingStatusEnum == MeetingStatus.Running, TimeSpan.FromSeconds(15)));
            model.SetView(true);
            Assert.True(model.MIsEnterSuccess);
            Assert.Equal("结束会议", model.SpeakButtonContent);
            Assert.NotNull(cloud.CurrentRoom);
            Assert.Equal(UserNo, cloud.CurrentRoom.userId);
            Assert.True(cloud.IsLocalAudio);

            // The meeting ends: the model leaves the room and releases the devices.
            model.ReceiveStopMeeting();
            Assert.True(SpinWait.SpinUntil(() => model.MeetingStatusEnum == MeetingStatus.End, TimeSpan.FromSeconds(15)));
            Assert.False(model.MIsEnterSuccess);
            Assert.Null(cloud.CurrentRoom);
            Assert.False(cloud.IsLocalAudio);
            Assert.False(cloud.IsLocalPreview);
        }
    }
}
