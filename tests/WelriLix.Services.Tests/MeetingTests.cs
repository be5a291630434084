/*
 * Drives LiveMettingService through a meeting's life against the fixture's server: create, list,
 * join and leave, start, pause, continue, and a new speaker stream. The service takes no arguments
 * and depends on the client that the fixture's Login registers, which the constructor does before
 * each test. Status 0 means success in these replies. Each test uses its own meeting id, so
 * meetings left by other tests do not change what it reads. One test checks that an expired token
 * is replaced through a single long-token exchange; another checks that an unknown id gives a
 * non-zero status and no result.
 */
using System.Collections;
using System.Linq;
using WelriLix.PlainObject.Meeting;
using WelriLix.Services;
using Xunit;

namespace WelriLix.Services.Tests
{
    public class MeetingTests : IClassFixture<Platform>
    {
        private readonly Platform _platform;

        public MeetingTests(Platform platform)
        {
            _platform = platform;
            _platform.Login();
        }

        /// <summary>
        /// Only mettingId varies between tests; groupId meeting_g1 is the group that the later
        /// start, pause and join calls pass.
        /// </summary>
        private static Hashtable NewMetting(string id)
        {
            return new Hashtable
            {
                ["subject"] = "周会",
                ["mettingStartTime"] = "2026-12-14 09:00:00",
                ["mettingExpectedTime"] = 30,
                ["presenter"] = "zhangsan",
                ["mettingId"] = id,
                ["mettingStartTimeType"] = 1,
                ["creator"] = "zhangsan",
                ["groupId"] = "meeting_g1",
                ["client"] = 1
            };
        }

        [Fact]
        public void AMeetingCreatedIsListedNotStartedJoinedAndLeft()
        {
            var service = new LiveMettingService();

            Assert.Equal(0, service.CreateMetting(NewMetting("m-1")).Status);

            // Two groups are asked for as one comma-separated string. The new meeting is picked
            // out by id, since other tests' meetings may be listed too.
            var page = service.GetALLMettingPage("meeting_g1,meeting_g2");
            Assert.Equal(0, page.Status);
            var listed = page.Result.Content.Single(m => m.MettingId == "m-1");
            Assert.Equal("周会", listed.Subject);
            Assert.Equal(MeetingStatus.NoStart, listed.Status);

            // The last argument chooses joining (true) or leaving (false).
            Assert.Equal(0, service.PersonInOrOutMetting("m-1", "meeting_g1", "lisi", true).Status);
            Assert.Equal(0, service.PersonInOrOutMetting("m-1", "meeting_g1", "lisi", false).Status);
        }

        [Fact]
        public void AStartedMeetingComesBackInTheReply()
        {
            var service = new LiveMettingService();
            service.CreateMetting(NewMetting("m-2"));

            var started = service.MettingStart("m-2", "meeting_g1");

            Assert.Equal(0, started.Status);
            Assert.Equal("m-2", started.Result.Content.MettingId);
        }

        [Fact]
        public void APausedAndContinuedLiveIsStillRunningOnTheNewStreamForOneWhoOpensIt()
        {
            var service = new LiveMettingService();
            service.CreateMetting(NewMetting("m-3"));
            service.MettingStart("m-3", "meeting_g1");

            Assert.Equal(0, service.MettingPause("m-3", "meeting_g1").Status);
            Assert.Equal(0, service.MettingContinue("m-3", "meeting_g1").Status);
            // The fourth argument is the new stream id. After pause and continue, the meeting must
            // report Running with this id as NowStreamId.
            service.SpeakStart("m-3", "meeting_g1", "zhangsan", "m-3_2");

            var metting = service.GetOneMetting("m-3").Result.Content;
            Assert.Equal(MeetingStatus.Running, metting.Status);
            Assert.Equal("m-3_2", metting.NowStreamId);
        }

        [Fact]
        public void AStaleTokenIsRefreshedOnceFromTheLongToken()
        {
            var service = new LiveMettingService();
            // The first call, made while the tokens are still fresh, sets the expected right value
            // of 1.
            Assert.Equal("1", service.GetMettingRight().Result.ToString());
            _platform.Server.Data.ExpireTokens();
            // The exchange count is read after expiring the tokens and before the call, so the
            // assertion below counts only the refresh this one call causes.
            int exchanges = _platform.Server.Log.Count(l => l.EndsWith("identification/long-token"));

            var result = service.GetMettingRight();

            Assert.Equal(0, result.Status);
            Assert.Equal("1", result.Result.ToString());
            Assert.Equal(exchanges + 1, _platform.Server.Log.Count(l => l.EndsWith("identification/long-token")));
        }

        [Fact]
        public void AnUnknownMeetingGivesTheServersError()
        {
            var result = new LiveMettingService().GetOneMetting("no-such-metting");

            Assert.NotEqual(0, result.Status);
            Assert.Null(result.Result);
        }
    }
}
