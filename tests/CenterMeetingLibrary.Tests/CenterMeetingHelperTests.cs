/*
 * Tests CenterMeetingHelper against a local PlatformServer.Server that is started for each test.
 * The tests read the server's Data store to check what each helper call changed. The helper gets
 * customer code C001 and has its Meeting_Live_Address set to the server's live/ route. The calls
 * covered are registration, the meeting status lifecycle, a call made after the server expires
 * tokens, and a file upload that hands back the stored file's id.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CenterMeetingLibrary.Tests
{
    public class CenterMeetingHelperTests : System.IDisposable
    {
        /// <summary>
        /// Unlike the other server test class, this one starts the server in the field initializer,
        /// so it is already running when the constructor runs.
        /// </summary>
        private readonly PlatformServer.Server _server = new PlatformServer.Server(0, null).Start();
        private readonly CenterMeetingHelper _helper;

        public CenterMeetingHelperTests()
        {
            _helper = new CenterMeetingHelper("C001") { Meeting_Live_Address = _server.BaseAddress + "live/" };
        }

        public void Dispose()
        {
            _server.Dispose();
        }

        private JObject Meeting(string meetingId)
        {
            // The record is looked up fresh on each call, so every assert sees the status left by
            // the latest helper call.
            return _server.Data.Find("meetings", "meetingId", meetingId);
        }

        [Fact]
        public void RegistersAUser()
        {
            Assert.True(_helper.RegistUser("carol", "pw"));
            Assert.Equal("pw", (string)_server.Data.Find("meetingUsers", "username", "carol")["password"]);
        }

        [Fact]
        public void CreatesStartsAndStopsAMeeting()
        {
            _helper.CreateMeeting("m1", "Weekly", "Dept", "room1");
            // The stored customer joins the helper's code and the department argument with a
            // colon: C001 and Dept give C001:Dept.
            Assert.Equal("C001:Dept", (string)Meeting("m1")["customer"]);
            Assert.Equal("created", (string)Meeting("m1")["status"]);

            _helper.StartMeeting("m1");
            Assert.Equal("started", (string)Meeting("m1")["status"]);

            _helper.StopMeeting("m1");
            Assert.Equal("stopped", (string)Meeting("m1")["status"]);
        }

        [Fact]
        public void StaleTokenIsRefusedAsFailedCall()
        {
            Assert.True(_helper.RegistUser("dave", "pw"));
            // Once the server expires the token the helper got for the first call, the next call
            // must return false, rather than throw or succeed with a new token.
            _server.Data.ExpireTokens();
            Assert.False(_helper.RegistUser("erin", "pw"));
        }

        [Fact]
        public void UploadsAFileAndHandsBackItsId()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "minutes");
            try
            {
                string id = null;
                // The callback receives the id the server gave the file. The test reads id only
                // after the task completes, so it relies on the callback having run by then; the
                // wait is bounded at 15 s.
                var upload = _helper.UploadFile(path, "m2", r => id = r);
                Assert.True(upload.Wait(15000) && upload.Result);
                Assert.Equal("minutes", System.Text.Encoding.UTF8.GetString(_server.Data.GetFile(id)));
            }
            finally
            {
                // The temp file is deleted even when an assert fails.
                File.Delete(path);
            }
        }
    }
}
