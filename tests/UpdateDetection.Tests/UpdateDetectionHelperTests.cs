/*
 * Drives UpdateDetectionHelper against a PlatformServer started at port 0 on a JSON data set with
 * platform version 200 and two PC versions, 20 and 30, each depending on 100. Each test writes
 * UpdateConfig.ini under the test assembly's Update folder with the local version to compare. Run
 * then starts a check and blocks until UpdateDetectionCompleted delivers its UpdateArgs.
 * Assertions check the status and flags, and the server's request log shows which calls were made.
 */
using System;
using System.IO;
using System.Threading;
using UpdateDetection;
using UpdateDetection.Enum;
using UpdateDetection.Model;
using Xunit;

namespace UpdateDetection.Tests
{
    /// <summary>
    /// The login-time update check (no window) against the PlatformServer stand-in, with the
    /// program's Update\UpdateConfig.ini written beside the test assembly.
    /// </summary>
    public class UpdateDetectionHelperTests : IDisposable
    {
        /// <summary>
        /// xunit builds a new instance for each test, so each test has its own data folder and
        /// server.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly PlatformServer.Server _server;

        public UpdateDetectionHelperTests()
        {
            Directory.CreateDirectory(_dir);
            string dataFile = Path.Combine(_dir, "data.json");
            // Version 30 is the newest PC entry, and it carries the note, size and attachment
            // fields.
            File.WriteAllText(dataFile, @"{""platformVersion"":""200"",""productVersions"":[
                {""productCode"":""PC"",""proVersionCode"":""20"",""dependProVersionCode"":""100""},
                {""productCode"":""PC"",""proVersionCode"":""30"",""dependProVersionCode"":""100"",""isMustUpdate"":false,""changeNote"":""fixes"",""fileSize"":1024,""attachmentId"":""a30""}]}");
            _server = new PlatformServer.Server(0, dataFile).Start();
        }

        public void Dispose()
        {
            _server.Dispose();
            Directory.Delete(_dir, true);
        }

        private void WriteIni(string localVersion)
        {
            string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update", "UpdateConfig.ini");
            Directory.CreateDirectory(Path.GetDirectoryName(ini));
            // The ini names the stub as Address and gives ProductCode PC, the local version, and a
            // DependProVersionCode of 100, with CRLF line endings.
            File.WriteAllText(ini, "[PreUpdateInfo]\r\nAddress=" + _server.BaseAddress + "\r\nProductCode=PC\r\nProVersionCode=" + localVersion
                + "\r\nDependProductCode=V8\r\nDependProVersionCode=100\r\nIsRemine=true\r\nRemineVersion=\r\n");
        }

        private static UpdateArgs Run(Action<UpdateDetectionHelper> start, bool fromCenter)
        {
            // The event is subscribed before start is called, so a completion raised during start
            // is still caught.
            var helper = new UpdateDetectionHelper { IsFromCenterUpdate = fromCenter };
            UpdateArgs args = null;
            var done = new ManualResetEventSlim();
            helper.UpdateDetectionCompleted += (sender, e) =>
            {
                // The event must come from this helper, not from another instance.
                Assert.Same(helper, sender);
                args = e;
                done.Set();
            };
            start(helper);
            // The event may be raised on another thread; the Wait both limits the test to 20 s and
            // orders the read of args after the handler's write.
            Assert.True(done.Wait(TimeSpan.FromSeconds(20)), "no UpdateDetectionCompleted");
            return args;
        }

        private UpdateArgs CheckFromCenter(string localVersion)
        {
            WriteIni(localVersion);
            // Passes the stub's address plus the ynedut path, with the center-update flag set and
            // no platform version given.
            return Run(h => h.GetDependProVersionCode(_server.BaseAddress + "ynedut", true, null, null), true);
        }

        [Fact]
        public void OlderLocalVersionFindsTheUpdateAndTheSameVersionDoesNot()
        {
            UpdateArgs older = CheckFromCenter("20");
            Assert.Equal(UpdateStatus.ReminUpdate, older.Status);
            Assert.True(older.IsRun);
            // The stub's log accumulates, so these checks cover the first call: a token request,
            // then the version query.
            Assert.Contains("GET /ynedut/oauth/token.htm", _server.Log);
            Assert.Contains("GET /ynedut/third/version/getCurrentVersion.htm", _server.Log);

            UpdateArgs same = CheckFromCenter("30");
            // Local version 30 equals the newest version, so nothing is offered, login still runs,
            // and the program does not exit.
            Assert.Equal(UpdateStatus.NoRefresh, same.Status);
            Assert.True(same.IsRun);
            Assert.False(same.IsExit);
        }

        [Fact]
        public void NewerLocalVersionIsRefusedWithTheLatestShowVersion()
        {
            // Local version 40 is above the newest version, 30, so login is blocked and the
            // message names V30.
            UpdateArgs args = CheckFromCenter("40");

            Assert.Equal(UpdateStatus.VersionHigh, args.Status);
            Assert.False(args.IsRun);
            Assert.Equal("当前版本不可用，请卸载后安装：V30", args.StatusMessage);
        }

        [Fact]
        public void UnreachableServerIsATokenErrorThatBlocksLogin()
        {
            WriteIni("20");
            // Binding and releasing port 0 yields a loopback port that nothing listens on, so
            // connecting to it is refused.
            var closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            closed.Start();
            int port = ((System.Net.IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();

            UpdateArgs args = Run(h => h.GetDependProVersionCode("http://127.0.0.1:" + port + "/ynedut", true, null, null), true);

            Assert.Equal(UpdateStatus.GetTokenError, args.Status);
            Assert.False(args.IsRun);
            Assert.Equal("服务器连接异常！", args.StatusMessage);
        }

        [Fact]
        public void GivenPlatformVersionSkipsTheTokenAndADependencyTooOldIsAnError()
        {
            WriteIni("20");

            // Passing "50" as the third argument means no token request appears in the log, and
            // the check ends in DependVersionError with login blocked. The ini and the stub both
            // give 100 as the dependency version.
            UpdateArgs args = Run(h => h.GetDependProVersionCode(_server.BaseAddress + "ynedut", true, "50", null), true);

            Assert.Equal(UpdateStatus.DependVersionError, args.Status);
            Assert.False(args.IsRun);
            Assert.DoesNotContain("GET /ynedut/oauth/token.htm", _server.Log);
        }

        [Fact]
        public void ClientVersionQueryFindsANewerVersionOnly()
        {
            WriteIni("20");
            string url = _server.BaseAddress + "ynedut";

            // The query-string overload with fromCenter false: lastVersion 20 is offered the
            // update, and lastVersion 30 gets NoRefresh.
            UpdateArgs older = Run(h => h.GetDependProVersionCode(url, true, "productCode=PC&lastVersion=20&updateStatus=0"), false);
            Assert.Equal(UpdateStatus.ReminUpdate, older.Status);

            UpdateArgs same = Run(h => h.GetDependProVersionCode(url, true, "productCode=PC&lastVersion=30&updateStatus=0"), false);
            Assert.Equal(UpdateStatus.NoRefresh, same.Status);
        }
    }
}
