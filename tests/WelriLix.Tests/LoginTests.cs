using System;
using System.Collections.Concurrent;
using System.Data.SQLite;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using TestShared;
using WelriLix.agsXMPPNet;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.facd;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;
using WelriLix.Service;
using WelriLix.ViewModels.Login;
using Xunit;

namespace WelriLix.Tests
{
    /// <summary>
    /// The account login of the login page (AccountLoginControlModel over LoginTypeBaseModel)
    /// against the platform stand-in and prosody with the IM server's module, up to the switch to
    /// the main view, the user's database made from the shipped schema script and the account saved
    /// for the next start. (What LoginSuccess
    /// does after that, filling the main view's lists and applying the skin, needs WPF, which Mono
    /// lacks: there the login ends in LoginSuccess's catch.)
    /// </summary>
    public class LoginTests : IClassFixture<LoginTests.Servers>
    {
        private static readonly TimeSpan Wait = Im.Wait;
        private const string UserName = "zhang.san";
        private const string Password = "p@ss-1";
        private const string UserNo = "teacher1"; // the IM account, with a place in the module's organisation
        private const string ImPassword = "im-secret";
        private readonly Servers _servers;

        public LoginTests(Servers servers)
        {
            _servers = servers;
        }

        /// <summary>prosody with stubs/prosody's module, and the platform stand-in whose company sends the client to it.</summary>
        public class Servers : IDisposable
        {
            public Servers()
            {
                AppData = Path.Combine(Path.GetTempPath(), "welrilix-login-" + Guid.NewGuid().ToString("N"));
                // The user's application data folder (ConfigService.GetAppDirectory), read once per process.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
                Prosody = new ModuleProsodyFixture();
                Directory.CreateDirectory(AppData);
                string dataFile = Path.Combine(AppData, "platform.json");
                File.WriteAllText(dataFile, new JObject
                {
                    ["accounts"] = new JArray(new JObject { ["userName"] = UserName, ["password"] = Password, ["userId"] = UserNo, ["passId"] = ImPassword }),
                    // The installed client's version is the newest the cloud centre has: no update.
                    ["productVersions"] = new JArray(new JObject { ["productCode"] = "MSG_PC", ["proVersionCode"] = "300", ["dependProVersionCode"] = "100" }),
                    ["companyCodes"] = new JArray(new JObject
                    {
                        ["code"] = "1001", ["companyCode"] = "1001", ["companyName"] = "School", ["companyVersion"] = "100", ["isCloud"] = true,
                        ["loginAddress"] = "127.0.0.1:" + Prosody.Port,
                    }),
                }.ToString());
                // The update settings an installed client carries beside it (shipped empty).
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Update", "UpdateConfig.ini"),
                    "[PreUpdateInfo]\r\nAddress=\r\nProductCode=MSG_PC\r\nProVersionCode=300\r\nDependProductCode=V8\r\nDependProVersionCode=100\r\nIsRemine=false\r\nRemineVersion=\r\n");
                Platform = new PlatformServer.Server(0, dataFile).Start();
                // The cloud centre the update check asks is the platform stand-in too.
                Platform.Data.List("companyCodes")[0]["centerAddress"] = Platform.BaseAddress;
            }

            public string AppData { get; }

            public ModuleProsodyFixture Prosody { get; }

            public PlatformServer.Server Platform { get; }

            public void Dispose()
            {
                Platform.Dispose();
                Prosody.Dispose();
                try { Directory.Delete(AppData, true); } catch { }
            }
        }

        /// <summary>The login page's account model, with the user number and IM password it got from the platform.</summary>
        private class AccountLogin : AccountLoginControlModel
        {
            public string LoginUserNo => _loginUserNo;

            public string LoginPassword => _loginPassword;
        }

        [Fact]
        public void AnAccountLoginSignsInOnThePlatformAndTheImServerAndMakesTheUsersDatabase()
        {
            Im.RegisterImUser(_servers.Prosody, UserNo, ImPassword);
            var run = Im.InProgramDomain<LoginRun>("login");

            Outcome outcome = run.Login(_servers.Prosody.Host, _servers.Platform.Port);

            Assert.Equal(string.Empty, outcome.ErrorHint ?? string.Empty);
            Assert.Equal(UserNo, outcome.UserNo);
            Assert.Equal(ImPassword, outcome.ImPassword);
            Assert.Equal(_servers.Prosody.Port, outcome.ImPort);
            Assert.Equal(UserLoginStatus.LoginSuccess, outcome.ImStatus);
            Assert.True(outcome.ReachedMainView, "the login did not reach the main view: " + outcome.FinalHint);
            Assert.True(File.Exists(outcome.Database), outcome.Database);
            var tables = new List<string>();
            using (var connection = new SQLiteConnection("Data Source=" + outcome.Database))
            {
                connection.Open();
                using (var command = new SQLiteCommand("select name from sqlite_master where type = 'table' and name not like 'sqlite_%' order by name", connection))
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        tables.Add(reader.GetString(0));
                    }
                }
            }
            string script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "SQLite", "WelriLix.db.sql"));
            // The schema script's tables, and those the upgrade steps (UpdateHelper.UpdateDb) add.
            Assert.Equal(Regex.Matches(script, @"CREATE TABLE (\w+)").Cast<Match>().Select(m => m.Groups[1].Value)
                .Concat(new[] { "chatVoice", "thirdMessage" }).OrderBy(n => n, StringComparer.Ordinal), tables);
            Assert.Contains("ServerDNS=" + _servers.Prosody.Host, outcome.Settings);
            // The login page's list of saved accounts.
            Assert.Equal(new[] { UserName }, outcome.SavedAccounts);
        }

        [Serializable]
        public class Outcome
        {
            public string ErrorHint;
            public string UserNo;
            public string ImPassword;
            public int ImPort;
            public UserLoginStatus? ImStatus;
            public bool ReachedMainView;
            public string FinalHint;
            public string Database;
            public string Settings;
            public string[] SavedAccounts;
        }

        /// <summary>The program's login steps, run in the login domain.</summary>
        public class LoginRun : MarshalByRefObject
        {
            /// <summary>The async wrappers linq2db needs under Mono (TestShared.Linq2DbOnMono).</summary>
            static LoginRun()
            {
                Linq2DbOnMono.Register();
            }

            public Outcome Login(string imDomain, int platformPort)
            {
                var outcome = new Outcome();
                // What the program's start and the server address page do before a login: the local
                // settings (config.ini, here with the IM server's domain) and the typed address.
                LocalSettingProxy setting = LocalSettingProxy.GetInstance();
                AppFacde.GetInstance().RegistProxy(setting.Key, setting);
                setting.ServerDNS = imDomain;
                setting.ServerJID = "admin";
                DataService.Instance.Init("127.0.0.1:" + platformPort + "/");

                var statuses = new BlockingCollection<UserLoginStatus>();
                var mainView = new BlockingCollection<bool>();
                var model = new AccountLogin { UserName = LoginTests.UserName, Password = LoginTests.Password };
                // As LoginViewModel does: a successful IM login goes on to the user's initial data.
                Messenger.Default.Register<UserLoginEventArgs>(this, MessengerTokenEnum.LoginStatus, e =>
                {
                    statuses.Add(e.Status);
                    if (e.Status == UserLoginStatus.LoginSuccess)
                    {
                        model.InitData();
                    }
                });
                Messenger.Default.Register<bool>(this, MessengerTokenEnum.CloseLoginView, b => mainView.Add(b));
                // As LoginViewModel does: the login page saves what it logged in with.
                Messenger.Default.Register<bool>(this, MessengerTokenEnum.SaveUserInfo, b => model.SaveLoginInfo());
                try
                {
                    // Update check, company code, the IM server's address and the platform's password check.
                    model.LoginCommand.Execute(null);
                    DateTime until = DateTime.Now + Wait;
                    while (model.LoginPassword == null && string.IsNullOrEmpty(model.ErrorHint) && DateTime.Now < until)
                    {
                        Thread.Sleep(50);
                    }
                    outcome.ErrorHint = model.ErrorHint;
                    outcome.UserNo = model.LoginUserNo;
                    outcome.ImPassword = model.LoginPassword;
                    outcome.ImPort = XMPPServerProxy.Instance.CompanyCodeInfo?.LoginPort ?? 0;
                    if (model.LoginPassword != null)
                    {
                        // LoginOpenfire's check for a user already logged in on this machine is
                        // App's (a WPF type); the IM login it then makes:
                        XMPPServerProxy.Instance.Login(model.LoginUserNo, model.LoginPassword);
                        UserLoginStatus status;
                        if (statuses.TryTake(out status, Wait))
                        {
                            outcome.ImStatus = status;
                        }
                        bool shown;
                        outcome.ReachedMainView = mainView.TryTake(out shown, Wait);
                    }
                    outcome.FinalHint = model.ErrorHint;
                    outcome.Database = Path.Combine(LoginUserHelper.AppDirectory, "UserData", LoginTests.UserNo, "SQLite", "WelriLix.db");
                    outcome.Settings = File.ReadAllText(Path.Combine(LoginUserHelper.AppDirectory, "config.ini"));
                    outcome.SavedAccounts = WelriLix.Services.ConfigService.Instance.GetHistoryLoginAccountUser().Select(u => u.UserName).ToArray();
                    return outcome;
                }
                finally
                {
                    Messenger.Default.Unregister(this);
                    XMPPServerProxy.Instance.LoginOut();
                }
            }
        }
    }
}
