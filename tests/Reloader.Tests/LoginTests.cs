/*
 * Runs the login service against the PlatformServer stub. Each test gets a fresh copy of the
 * database and a PlatformFixture whose data file sits in that database's folder, and both are torn
 * down after the test. AutoLogin starts the asynchronous auto-login, captures its three callbacks
 * into locals and polls until progress reaches 100 or an error arrives. The auto-login tests first
 * pass a messenger-style argument array (name, user, password, server address, "1") to
 * ConfigRead.IsRunByMessenger. The results are then read back from CONSTANT and from the DAL
 * tables.
 */
using System;
using System.Data;
using System.Linq;
using Reloader.Common;
using Reloader.DAL;
using Reloader.Model;
using Reloader.Service;
using Xunit;

namespace Reloader.Tests
{
    public class LoginTests : IDisposable
    {
        /// <summary>
        /// Initialised before the constructor body runs, so its temp folder already exists when
        /// PlatformFixture writes platform.json into it.
        /// </summary>
        private readonly ReloaderDb _db = new ReloaderDb();
        private readonly PlatformFixture _platform;

        public LoginTests()
        {
            _platform = new PlatformFixture(_db.Folder);
        }

        public void Dispose()
        {
            // The server is stopped first, and then ReloaderDb deletes the folder, which also
            // holds the server's data file.
            _platform.Dispose();
            _db.Dispose();
        }

        private static (bool loggedIn, int progress, int failStep, string error) AutoLogin()
        {
            bool loggedIn = false;
            // -1 means the callback never fired, so a failStep of -1 in the result shows that no
            // step reported a failure.
            int progress = -1, failStep = -1;
            string error = null;
            new LoginServer().AutoLogin(ok => loggedIn = ok, p => progress = p, (step, msg) => { failStep = step; error = msg; });
            // The callbacks may run on a worker thread. WaitFor polls every 50 ms and fails the
            // test after 30 s if neither 100 progress nor an error has been reported.
            ReloaderDb.WaitFor(() => progress == 100 || error != null, "the auto-login");
            return (loggedIn, progress, failStep, error);
        }

        /// <summary>
        /// Started by the messenger: logs in by itself and loads the base data into the database.
        /// </summary>
        [Fact]
        public void MessengerStartLogsInAndLoadsTheBaseData()
        {
            string[] args = { "WelriLix", PlatformFixture.UserName, PlatformFixture.Password, _platform.Server.BaseAddress, "1" };
            Assert.True(ConfigRead.IsRunByMessenger(args));
            Assert.True(CONSTANT.isAutoLogin);

            var result = AutoLogin();

            Assert.Null(result.error);
            Assert.True(result.loggedIn);
            Assert.Equal(ReloaderDb.UserId, CONSTANT.currentUser.M_ID);
            Assert.Equal("教师一", CONSTANT.currentUser.M_Name);
            DataTable courses = new dLMS_SPECIALTY_COURSE().MyCourse_SelectAll(ReloaderDb.UserId);
            // The stub also holds a course for user "other"; reading back by u1 must give exactly
            // one row, with course c1.
            Assert.Equal(ReloaderDb.CourseId, Assert.Single(courses.AsEnumerable())["courseId"]);
            // The stub's resource types give this name the id "8", so finding it shows the types
            // were stored locally.
            Assert.Equal("8", new dBASE_DATA().LearningResourceType_SelectIDByName("教学课件"));
            Assert.Equal("*.pdf,*.doc", CONSTANT.DocumentConfigInfo.FiletypeLimit);
            // The messenger keeps its own credentials: nothing is saved.
            Assert.Equal(0, new dUser().User_SelectAll().Rows.Count);
        }

        [Fact]
        public void AManualLoginIsSavedForTheNextStart()
        {
            string error;
            // The fourth argument true asks for the login to be kept. A returned step of -1 is the
            // no-failure value, the same as AutoLogin's default.
            int step = new LoginServer().Login(PlatformFixture.UserName, PlatformFixture.Password, _platform.Server.BaseAddress, true, null, null, out error);

            Assert.Equal(-1, step);
            DataRow user = Assert.Single(new dUser().User_SelectAll().AsEnumerable());
            Assert.Equal(PlatformFixture.UserName, user["UserName"]);
            Assert.Equal("1", user["IsAutoLogin"].ToString());
            Assert.Equal(CONSTANT.currentUser.M_Cookie, user["UserCookie"]);
        }

        [Fact]
        public void AFailedLoginReportsTheLoginStepAndTheServersMessage()
        {
            ConfigRead.IsRunByMessenger(new[] { "WelriLix", PlatformFixture.UserName, "wrong", _platform.Server.BaseAddress, "1" });

            var result = AutoLogin();

            Assert.False(result.loggedIn);
            // Step 1 is the credential check, reached after the access key has passed step 0.
            Assert.Equal(1, result.failStep);
            Assert.Equal("用户名或密码错误", result.error);
            // A failed login leaves no courses loaded for the user.
            Assert.Equal(0, new dLMS_SPECIALTY_COURSE().MyCourse_SelectAll(ReloaderDb.UserId).Rows.Count);
        }

        [Fact]
        public void AnUnknownServerFailsAtThePermissionStep()
        {
            // With no keys on the server, the client's key is unknown, so the login stops at step
            // 0 before the credentials are checked.
            _platform.Server.Data.List("accessKeys").Clear();
            ConfigRead.IsRunByMessenger(new[] { "WelriLix", PlatformFixture.UserName, PlatformFixture.Password, _platform.Server.BaseAddress, "1" });

            var result = AutoLogin();

            Assert.Equal(0, result.failStep);
            Assert.Equal("无效的accessKey", result.error);
        }
    }
}
