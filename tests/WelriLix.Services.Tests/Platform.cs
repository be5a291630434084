using System;
using System.IO;
using System.Security.Cryptography;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json.Linq;
using WelriLix.Services;
using Xunit;

// DataService, ConfigService and SimpleIoc are process-wide singletons.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelriLix.Services.Tests
{
    /// <summary>
    /// The platform stand-in with one account and one company code, and the client pointed at it
    /// the way the login screen does it (DataService.Init with the typed address).
    /// </summary>
    public class Platform : IDisposable
    {
        public const string UserName = "zhangsan";
        public const string Password = "p@ss-1";
        public const string Phone = "13800000001";

        public Platform()
        {
            Dir = Path.Combine(Path.GetTempPath(), "welrilix-services-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                DataService.PublicXmlKey = rsa.ToXmlString(false);
                var data = new JObject
                {
                    ["rsaPrivateKey"] = rsa.ToXmlString(true),
                    ["accounts"] = new JArray(new JObject { ["userName"] = UserName, ["password"] = Password, ["userId"] = "u-1001", ["phone"] = Phone }),
                    ["grades"] = new JArray(
                        new JObject { ["id"] = "g1", ["name"] = "一年级", ["gradeId"] = "g1", ["adminClassInfo"] = new JArray(new JObject { ["id"] = "c1", ["name"] = "一年级1班", ["orgNo"] = "o1" }) },
                        new JObject { ["id"] = "g2", ["name"] = "二年级", ["gradeId"] = "g2", ["adminClassInfo"] = new JArray() }),
                    ["students"] = new JArray(
                        new JObject { ["gradeId"] = "g1", ["archivesStatus"] = "在读", ["baseInfo"] = new JObject { ["userId"] = "s1", ["name"] = "李明" }, ["archivesInfo"] = new JObject { ["adminClassId"] = "c1" } },
                        new JObject { ["gradeId"] = "g1", ["archivesStatus"] = "在读", ["baseInfo"] = new JObject { ["userId"] = "s2", ["name"] = "王芳" } },
                        new JObject { ["gradeId"] = "g1", ["archivesStatus"] = "毕业", ["baseInfo"] = new JObject { ["userId"] = "s3", ["name"] = "赵强" } },
                        new JObject { ["gradeId"] = "g2", ["archivesStatus"] = "在读", ["baseInfo"] = new JObject { ["userId"] = "s4", ["name"] = "钱红" } }),
                    ["projectFiles"] = new JArray(new JObject { ["projectId"] = "p1", ["fileName"] = "方案.docx" }, new JObject { ["projectId"] = "p2", ["fileName"] = "预算.xlsx" }),
                    ["companyCodes"] = new JArray(new JObject { ["code"] = "1001", ["companyCode"] = "1001", ["companyName"] = "测试学校", ["loginAddress"] = "127.0.0.1:5222" })
                };
                File.WriteAllText(Path.Combine(Dir, "platform.json"), data.ToString());
            }
            Server = new PlatformServer.Server(0, Path.Combine(Dir, "platform.json")).Start();
            // The address as a user types it: no scheme, a trailing slash.
            TypedAddress = "127.0.0.1:" + Server.Port + "/";
        }

        public PlatformServer.Server Server { get; }

        public string Dir { get; }

        public string TypedAddress { get; }

        /// <summary>Logs in with the password and registers the user's client as the login screen does.</summary>
        public ServiceClient Login()
        {
            DataService.Instance.Init(TypedAddress);
            var result = DataService.Instance.CheckAccountLogin(UserName, Password, null, null, out string token, out string longToken);
            Assert.Equal(200, result.Status);
            var client = new ServiceClient(DataService.Instance.LoginClient, token, longToken);
            SimpleIoc.Default.Unregister<AbstractService>();
            SimpleIoc.Default.Register<AbstractService>(() => client);
            V8Service.Instance.Init();
            return client;
        }

        /// <summary>
        /// The user's application data folder, pointed at a temp folder (once per process, before
        /// ConfigService or LoginBackgroundService first read it).
        /// </summary>
        public static readonly string AppData = SetAppData();

        private static string SetAppData()
        {
            string folder = Path.Combine(Path.GetTempPath(), "welrilix-appdata-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folder);
            return folder;
        }

        public void Dispose()
        {
            Server.Dispose();
            Directory.Delete(Dir, true);
        }
    }
}
