using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MessageParam;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.Services.FFmpegOutput;
using WelriLix.ViewModels.Live;
using WelriLix.ViewModels.Live.Chat;
using Xunit;

namespace WelriLix.Tests
{
    public class MeetingTests
    {
        [Fact]
        public void LiveCardOfACreatedLiveShowsItsPlannedStartAndOpensTheLiveWindow()
        {
            var card = new ChatLiveControlModel();
            var video = new VideoVo
            {
                ActionType = LiveActionType.Create,
                MettingId = "m-1",
                Subject = "周会",
                MeetingStartTime = "2026-12-14 09:30:00"
            };
            // The second argument is a time string and the third the group id. The hint's month,
            // day, hour and minute come from `MeetingStartTime`, with the hour's leading zero
            // dropped (09 becomes 9).
            card.Init(video, "2026-12-13 08:00:00", "group-1");

            Assert.Equal("新的直播会议", card.StatusStr);
            Assert.Equal("周会", card.Subject);
            Assert.Equal("预计在12月14日9点30分开始", card.Hint);
            Assert.False(card.IsStatusEnd);

            // The card's open command is heard where the main window opens the live window.
            var recipient = new object();
            LiveMessageParam opened = null;
            // The command may publish on another thread, so the test waits on this event for at
            // most five seconds.
            var received = new ManualResetEventSlim();
            Messenger.Default.Register<LiveMessageParam>(recipient, MessengerTokenEnum.OpenLiveMainView, p =>
            {
                opened = p;
                received.Set();
            });
            try
            {
                // The command ignores its parameter; the message it sends carries the meeting id
                // from the `VideoVo` and the group id given to `Init`.
                card.OpenLiveCommand.Execute(null);
                Assert.True(received.Wait(TimeSpan.FromSeconds(5)));
                Assert.Equal("m-1", opened.MettingId);
                Assert.Equal("group-1", opened.GroupId);
            }
            finally
            {
                // `Messenger.Default` is shared by every test, so without this the handler would
                // stay registered into later tests.
                Messenger.Default.Unregister(recipient);
            }
        }

        [Fact]
        public void LiveCardOfACancelledLiveEndsWithoutATimeHint()
        {
            var card = new ChatLiveControlModel();
            // With `Cancel` and no `MeetingStartTime` the card is ended, hides its status hint and
            // leaves `Hint` empty.
            card.Init(new VideoVo { ActionType = LiveActionType.Cancel, Subject = "周会" }, "2026-12-13 08:00:00", "group-1");

            Assert.Equal("会议已取消", card.StatusStr);
            Assert.True(card.IsStatusEnd);
            Assert.False(card.IsShowStatusHint);
            Assert.True(string.IsNullOrEmpty(card.Hint));
        }

        [Fact]
        public void TheLiveChatPanelShowsChatAndMeetingNoticesButNotRoomCommands()
        {
            // `MessageKey` is part of the token the panel sends on, so the registration below
            // builds the same token: the `ShowChatMessageToWindow` name followed by "m-1".
            var panel = new WelriLix.ViewModels.Live.Chat.ChatLiveMessageControlModel { MessageKey = "m-1" };
            var recipient = new object();
            var shown = new List<WelriLix.PlainObject.Sqlite.IChatMessageModel>();
            Messenger.Default.Register<WelriLix.PlainObject.Sqlite.IChatMessageModel>(recipient,
                MessengerTokenEnum.ShowChatMessageToWindow.ToString() + "m-1", m => shown.Add(m));
            try
            {
                // `MsgType` is compared as text, so the live type is written as the enum's number
                // in a string.
                string live = ((int)ChatType.Live).ToString();
                var text = new WelriLix.PlainObject.Sqlite.groupMessageModel();
                var created = new WelriLix.PlainObject.Sqlite.groupMessageModel();
                var speakerLeft = new WelriLix.PlainObject.Sqlite.groupMessageModel();
                var noVideo = new WelriLix.PlainObject.Sqlite.groupMessageModel();

                // Four cases in order: plain chat, a live `Create` notice, a live `StopVoice` room
                // command, and a live message with no `Video` at all, which must be dropped
                // without throwing.
                panel.ShowMessage(text, new WelriLix.Common.Receive.ClientMessageData { MsgType = "0" });
                panel.ShowMessage(created, new WelriLix.Common.Receive.ClientMessageData { MsgType = live, Video = new VideoVo { ActionType = LiveActionType.Create } });
                panel.ShowMessage(speakerLeft, new WelriLix.Common.Receive.ClientMessageData { MsgType = live, Video = new VideoVo { ActionType = LiveActionType.StopVoice } });
                panel.ShowMessage(noVideo, new WelriLix.Common.Receive.ClientMessageData { MsgType = live });

                // The sequence comparison checks order too: only the chat text and the `Create`
                // notice reach the window, in the order shown.
                Assert.Equal(new[] { text, created }, shown);
            }
            finally
            {
                Messenger.Default.Unregister(recipient);
            }
        }

        [Fact]
        public void LivePushStartsTheFFmpegOfTheSettingOnTheWindowMicrophoneAndPushAddress()
        {
            // `FFmpegPath` is static, so it is saved here and restored in `finally` for later
            // tests.
            string oldPath = VideoDoretsshowWord.FFmpegPath;
            string report = Path.Combine(Path.GetTempPath(), "ffreport-" + Guid.NewGuid().ToString("N") + ".log");
            try
            {
                // Debian's ffmpeg (.ci/run installs it) exits with 1 at the Windows capture device it lacks; its report
                // file (FFREPORT, read from the environment it inherits) shows the command line the push built.
                VideoDoretsshowWord.FFmpegPath = "ffmpeg";
                Environment.SetEnvironmentVariable("FFREPORT", "file=" + report + ":level=16");
                var messages = new BlockingCollection<object>();
                // `Push` reports through the callback: first the started process's id as an `int`,
                // then a string with the exit code.
                new VideoDoretsshowWord().Push(new VideoConfig
                {
                    WindowName = "live-m-1",
                    MicrophoneName = "mic",
                    RTMPPath = "rtmp://127.0.0.1/live/m-1"
                }, m => messages.Add(m));

                // Ten seconds are allowed for the process to start and thirty for it to exit.
                Assert.True(messages.TryTake(out object pid, TimeSpan.FromSeconds(10)));
                Assert.IsType<int>(pid);
                Assert.True(messages.TryTake(out object exit, TimeSpan.FromSeconds(30)));
                Assert.Equal("FFmpeg exit: 1", exit);
                string commandLine = File.ReadAllText(report);
                // The report must show the window captured by its title, then a dshow audio input
                // for the microphone, and flv output to `RTMPPath`.
                Assert.Contains("-i \"title=live-m-1\" -f dshow -i \"audio=mic\"", commandLine);
                Assert.Contains("-f flv rtmp://127.0.0.1/live/m-1", commandLine);
            }
            finally
            {
                // Environment variables are process-wide, so `FFREPORT` is cleared to stop later
                // ffmpeg runs from writing reports.
                Environment.SetEnvironmentVariable("FFREPORT", null);
                VideoDoretsshowWord.FFmpegPath = oldPath;
                File.Delete(report);
            }
        }

        [Fact]
        public void SpeakTimeOutFiresOnceForTheLatestSpeakerAndNotAfterCancel()
        {
            // The handler receives the id of the speaker whose check ran out.
            var check = new SpeakTimeOutCheck();
            int count = 0;
            string timedOut = null;
            var fired = new ManualResetEventSlim();
            check.SpeakTimeOut += id =>
            {
                // The event may be raised on another thread, so the count is kept with
                // `Interlocked`.
                Interlocked.Increment(ref count);
                timedOut = id;
                fired.Set();
            };

            check.StartCheck("alice");
            // The pause lets alice's check get running before bob's replaces it.
            Thread.Sleep(200);
            // A new check replaces the running one, which then ends without raising the event.
            check.StartCheck("bob");
            Assert.True(fired.Wait(TimeSpan.FromSeconds(20)));
            // The extra half second gives a second firing, such as a late one for alice, time to
            // show up in the count.
            Thread.Sleep(500);
            Assert.Equal("bob", timedOut);
            Assert.Equal(1, count);

            fired.Reset();
            check.StartCheck("carol");
            // Cancelling straight after starting must keep carol's check from firing; `count`
            // stays at the 1 from bob.
            check.CancelCheck();
            Assert.False(fired.Wait(TimeSpan.FromSeconds(11)));
            Assert.Equal(1, count);
        }

        [Fact]
        public void ThePrestartCountdownRunsAgainFromThreeForASecondStart()
        {
            var countdown = new MettingPrestartCountDownViewModel();
            var over = new AutoResetEvent(false);
            // `AutoResetEvent` resets itself after each successful `WaitOne`, so the second wait
            // needs a fresh signal from the second run.
            countdown.TimeOverCommand += isOver => over.Set();

            countdown.Start();
            Assert.True(over.WaitOne(TimeSpan.FromSeconds(10)));
            Assert.False(countdown.IsCountDownVisible);

            // These checks run straight after `Start`, before any tick, so they see the countdown
            // reset to "3" and shown again.
            countdown.Start();
            Assert.Equal("3", countdown.TimeTxt);
            Assert.True(countdown.IsCountDownVisible);
            Assert.True(over.WaitOne(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void ARoomPickedAfterACustomPlaceOrAnotherRoomIsShown()
        {
            var rooms = new WelriLix.ViewModels.Meeting.ShowItemControlModel.MeetingRoomMultiShowItemModel(null, null);
            // A custom place (`isCustom` true) is given as the starting value.
            rooms.SetValues(new[] { Room("c-1", "三楼茶水间", true) });
            var picked = new WelriLix.ViewModels.Meeting.ShowItemControlModel.ItemModel(Room("r-1", "一号会议室"), "一号会议室", true, rooms);
            // Picking a regular room drops the custom place, so only `picked` is shown.
            rooms.SelectSpareItemModel(picked);
            Assert.Equal(new[] { picked }, rooms.ShowItems);

            var second = new WelriLix.ViewModels.Meeting.ShowItemControlModel.ItemModel(Room("r-2", "二号会议室"), "二号会议室", true, rooms);
            rooms.SelectSpareItemModel(second);
            // A second regular room is added after the first instead of replacing it.
            Assert.Equal(new[] { picked, second }, rooms.ShowItems);
            Assert.Equal(rooms.SelectItems, rooms.ShowItems);
        }

        private static WelriLix.ViewModels.Meeting.MeetingRoom.MeetingRoomModel Room(string id, string name, bool isCustom = false)
        {
            // The helper wraps an id and name in a `MeetingRoomInfoBase`; `isCustom` is false
            // unless given.
            return new WelriLix.ViewModels.Meeting.MeetingRoom.MeetingRoomModel(new WelriLix.PlainObject.Meeting.MeetingRoomInfoBase { RoomId = id, RoomName = name }, isCustom);
        }
    }
}

namespace WelriLix.Tests
{
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json.Linq;
    using WelriLix.PlainObject.Meeting;
    using WelriLix.PlainObject.Meeting.MeetingInfo;
    using DataService = WelriLix.Service.DataService;
    using WelriLix.Services;
    using WelriLix.ViewModels.Login;

    /// <summary>The login page's model, for the service registration it makes after a login.</summary>
    internal class Login : AccountLoginControlModel
    {
        public void InitServices(string server, string userNo, string password)
        {
            // `InitServiceClient` is protected on the login page's model, and this wrapper calls
            // it with the given server, user and password.
            InitServiceClient(server, userNo, password);
        }
    }

    /// <summary>
    /// The meetings' platform calls (MeetingService) over the platform stand-in, logged in as the login page does.
    /// </summary>
    public class MeetingServiceTests : IClassFixture<MeetingServiceTests.Platform>
    {
        private const string UserNo = "teacher1";

        public MeetingServiceTests(Platform platform)
        {
            // xUnit builds one fixture per class but a new instance per test, so every test logs
            // in again over whatever an earlier test registered.
            platform.LogIn();
        }

        /// <summary>The platform stand-in with the meeting's accounts.</summary>
        public class Platform : IDisposable
        {
            public Platform()
            {
                // A unique folder keeps this class's data file apart from other fixtures and from
                // earlier runs.
                Dir = Path.Combine(Path.GetTempPath(), "welrilix-meeting-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Dir);
                string dataFile = Path.Combine(Dir, "platform.json");
                File.WriteAllText(dataFile, new JObject
                {
                    ["accounts"] = new JArray(
                        new JObject { ["userName"] = UserNo, ["password"] = "p@ss-1", ["userId"] = UserNo, ["name"] = "张老师" },
                        new JObject { ["userName"] = "lisi", ["password"] = "p@ss-2", ["userId"] = "lisi", ["name"] = "李四" }),
                    ["companyCodes"] = new JArray(new JObject { ["code"] = "1001", ["companyCode"] = "1001", ["companyName"] = "School" }),
                }.ToString());
                // The server's real port is read from `Server.Port` at login.
                Server = new PlatformServer.Server(0, dataFile).Start();
            }

            public string Dir { get; }

            public PlatformServer.Server Server { get; }

            /// <summary>Logs in as the login page does (the services are process-wide).</summary>
            public virtual void LogIn()
            {
                // `Init` takes host, port and a trailing slash with no scheme; the login then uses
                // the `ServerUrl` built from it.
                DataService.Instance.Init("127.0.0.1:" + Server.Port + "/");
                new Login().InitServices(DataService.Instance.ServerUrl, UserNo, "p@ss-1");
            }

            public virtual void Dispose()
            {
                Server.Dispose();
                // Errors while deleting are ignored so a file still held open cannot fail
                // teardown.
                try { Directory.Delete(Dir, true); } catch { }
            }
        }

        /// <summary>The schedule window's model, for the loading it runs when the window is shown.</summary>
        private class Schedule : WelriLix.ViewModels.Meeting.MeetingSchedule.MeetingScheduleViewModel
        {
            /// <summary>
            /// `LoadTask` is protected; this runs the same loading the window runs when shown.
            /// </summary>
            public void Load() => LoadTask();
        }

        [Fact]
        public void TheScheduleWindowGetsTheVideoRightAndItsRoomPickerOffersTheFreeRooms()
        {
            var schedule = new Schedule();
            schedule.Load();
            Assert.True(schedule.CanCreateVideo);

            var service = new MeetingService();
            foreach (var room in new[] { "r-busy", "r-free" })
            {
                // A `Status` of 0 marks success for these calls, as in the later tests.
                Assert.Equal(0, service.ScheduleMeeting(new ScheduleMeetingInfo
                {
                    Subject = room,
                    MeetingStartTime = room == "r-busy" ? "2026-12-15 09:00:00" : "2026-12-15 14:00:00",
                    MeetingEndTime = room == "r-busy" ? "2026-12-15 10:00:00" : "2026-12-15 15:00:00",
                    Presenter = UserNo,
                    PlaceList = new List<MeetingRoomInfoBase> { new MeetingRoomInfoBase { RoomId = room, RoomName = room } }
                }).Status);
            }
            // The picker's 9:30 to 10:30 window overlaps r-busy's 9:00 to 10:00 meeting but not
            // r-free's 14:00 to 15:00, so only r-free is spare. Rooms load asynchronously, hence
            // the spin wait of up to 40 seconds.
            var picker = new WelriLix.ViewModels.Meeting.SelectMeetingRoomViewModel(new DateTime(2026, 12, 15, 9, 30, 0), new DateTime(2026, 12, 15, 10, 30, 0), null);
            Assert.True(System.Threading.SpinWait.SpinUntil(() => picker.SpareItems.Count > 0, TimeSpan.FromSeconds(40)));
            Assert.Contains(picker.SpareItems, m => m.GetId() == "r-free");
            Assert.DoesNotContain(picker.SpareItems, m => m.GetId() == "r-busy");
        }

        [Fact]
        public void EditingAScheduledMeetingKeepsItsTimes()
        {
            var service = new MeetingService();
            // `Result` holds the new meeting's id.
            string id = service.ScheduleMeeting(new ScheduleMeetingInfo
            {
                Subject = "改期会",
                MeetingStartTime = "2026-12-16 09:00:00",
                MeetingEndTime = "2026-12-16 10:30:00",
                Presenter = UserNo
            }).Result.ToString();

            // 编辑 on the meeting's details opens the editor over the meeting the details loaded.
            var edit = new WelriLix.ViewModels.Meeting.MeetingSchedule.MeetingEditViewModel(service.GetMeetingInfo(id, 0).Result);
            // The editor's output must keep the id and both time strings exactly as scheduled.
            ScheduleMeetingInfo info = edit.GetScheduleMeetingInfo();
            Assert.Equal(id, info.MeetingId);
            Assert.Equal("2026-12-16 09:00:00", info.MeetingStartTime);
            Assert.Equal("2026-12-16 10:30:00", info.MeetingEndTime);
        }

        [Fact]
        public void AScheduledMeetingIsListedWithItsAttendeesAndRunsFromSignInToEnd()
        {
            var service = new MeetingService();
            var scheduled = service.ScheduleMeeting(new ScheduleMeetingInfo
            {
                Subject = "周例会",
                MeetingStartTime = "2026-12-14 09:00:00",
                MeetingEndTime = "2026-12-14 10:00:00",
                Presenter = "teacher1",
                Members = new List<string> { "teacher1", "lisi", "wangwu" },
                PlaceList = new List<MeetingRoomInfoBase> { new MeetingRoomInfoBase { RoomId = "r1", RoomName = "一号会议室" } }
            });
            Assert.Equal(0, scheduled.Status);
            string id = scheduled.Result.ToString();

            // `Single` fails the test unless the new meeting appears exactly once on the page.
            MeetingInfo listed = service.GetAllMeetingPage(0, 0, 100).Result.Content.Single(m => m.MeetingId == id);
            Assert.Equal("周例会", listed.Subject);
            Assert.Equal(MeetingStatus.NoStart, listed.Status);
            Assert.Equal(3, listed.MemberCount);
            Assert.Equal(new[] { "lisi", "teacher1", "wangwu" },
                service.GetMeetingMembers(id, 0, 2000).Result.Content.Select(m => m.GetId()).OrderBy(m => m));

            // Entering comes first; starting with teacher1 as the attendee then moves the status
            // to `Running`, and ending moves it to `End`.
            Assert.Equal(0, service.EnterMeeting(id).Status);
            Assert.True(service.StartMeeting(id, new List<string> { "teacher1" }));
            Assert.Equal(MeetingStatus.Running, service.GetMeetingInfo(id, 0).Result.Status);
            Assert.True(service.EndMeeting(id));
            Assert.Equal(MeetingStatus.End, service.GetMeetingInfo(id, 0).Result.Status);

            // An unknown meeting gives a nonzero `Status` instead of an exception.
            Assert.NotEqual(0, service.EnterMeeting("no-such-meeting").Status);
        }
    }
}
