using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using ExamQueCollect.DataAccess.Common;
using ExamQueCollect.Extension;
using ExamQueCollect.IService;
using ExamQueCollect.Model.EventArg;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.ServiceClient;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json.Linq;
using Xunit;

// SimpleIoc, the Messenger, the upload proxy and the data access session are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExamQueCollect.Service.Tests
{
    /// <summary>
    /// The platform stand-in with one teacher and the course tree she collects for; the tool started
    /// the way its start does it: arguments to LoginService.Init, ServiceV8.Init, the user's database,
    /// the services registered.
    /// </summary>
    public class Platform : IDisposable
    {
        public const string UserNo = "t1001";
        public const string ChapterId = "ch-1-1";

        public Platform()
        {
            Dir = Path.Combine(Path.GetTempPath(), "eqc-service-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            // The user folder (batch text, images) lies under the application data folder, which Mono takes from XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Dir);
            string publicKey;
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                publicKey = rsa.ToXmlString(false);
                var data = new JObject
                {
                    ["rsaPrivateKey"] = rsa.ToXmlString(true),
                    ["accounts"] = new JArray(new JObject { ["userName"] = UserNo, ["password"] = "pw", ["userId"] = "1" }),
                    ["questionTrees"] = new JObject
                    {
                        [UserNo] = JArray.Parse(@"[{""specialtyId"":""21"",""specialtyName"":""语文"",""courseInfo"":[{""courseId"":""c-1"",""courseName"":""认知实习"",
                            ""chapterInfo"":[{""id"":""ch-1"",""name"":""第一章"",""children"":[{""id"":""ch-1-1"",""name"":""第一节"",""children"":[]}]}]}]}]")
                    }
                };
                File.WriteAllText(Path.Combine(Dir, "platform.json"), data.ToString());
            }
            Server = new PlatformServer.Server(0, Path.Combine(Dir, "platform.json")).Start();

            // The platform address as the launching program hands it on: the web platform's context
            // (ynedut, where the long token is exchanged) and the tool's service path (drareren).
            LoginService = new LoginService();
            ServerType = LoginService.Init(new[] { Server.BaseAddress + "ynedut/drareren", UserNo, "1001", "V8", LongTokenOf(publicKey) });
            ServiceV8.Init(CommonConst.ServiceAddress, CommonConst.UserNo, LoginService.CompanyCode);
            CreateSqliteHelper.CreateSqlite(Path.Combine(Dir, UserNo + ".db"));
            ServiceRegister.Register(LoginService);
            QuestionService = SimpleIoc.Default.GetInstance<IQuestionService>();
        }

        public PlatformServer.Server Server { get; }

        public string Dir { get; }

        public LoginService LoginService { get; }

        public SourceServerType ServerType { get; }

        public IQuestionService QuestionService { get; }

        /// <summary>The long token the platform hands out at a password login (what the launching program passes on).</summary>
        private string LongTokenOf(string publicKey)
        {
            string encrypted;
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(publicKey);
                encrypted = Convert.ToBase64String(rsa.Encrypt(Encoding.UTF8.GetBytes("s" + "pw"), false));
            }
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                client.UploadString(Server.BaseAddress + "identification/user-pass", new JObject { ["un"] = UserNo, ["salt"] = "s", ["up"] = encrypted }.ToString());
                return client.ResponseHeaders["X-Long-Token"];
            }
        }

        /// <summary>Runs action and waits (at most 30 s) until the question's status becomes one of the given.</summary>
        public QuestionUploadStatus WaitForStatus(string questionId, Action action, params QuestionUploadStatus[] statuses)
        {
            var reached = new ManualResetEventSlim();
            var status = QuestionUploadStatus.None;
            QuestionStatusChangedHandel handler = (sender, arg) =>
            {
                if (arg.QuestionId == questionId && Array.IndexOf(statuses, arg.QuestionStatus) >= 0)
                {
                    status = arg.QuestionStatus;
                    reached.Set();
                }
            };
            QuestionService.QuestionStatusChanged += handler;
            try
            {
                action();
                Assert.True(reached.Wait(TimeSpan.FromSeconds(30)), "no status " + string.Join("/", statuses));
                return status;
            }
            finally
            {
                QuestionService.QuestionStatusChanged -= handler;
            }
        }

        public void Dispose()
        {
            Server.Dispose();
            foreach (var dir in new[] { Dir, Dir + "\\ElleTia\\ExamQueCollect\\" })
            {
                try
                {
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                }
                catch (IOException)
                {
                }
            }
        }
    }

    [CollectionDefinition("platform")]
    public class PlatformCollection : ICollectionFixture<Platform>
    {
    }
}
