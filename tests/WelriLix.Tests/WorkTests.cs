using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WelriLix.proxys;
using WelriLix.mvc.Model;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.MvcModel.PDCA;
using WelriLix.Service;
using V8Service = WelriLix.Services.V8Service;
using WelriLix.Services.PDCA;
using WelriLix.ViewModels.PDCA;
using Xunit;

// The program's services (SimpleIoc, DataService, V8Service, XMPPServerProxy) are process-wide
// singletons that each test class sets up for its own servers.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WelriLix.Tests
{
    /// <summary>
    /// Work over the platform stand-in: PDCA work plans and the app centre's single
    /// sign-on, with the platform services registered as the login registers them.
    /// </summary>
    public class WorkTests : IClassFixture<WorkTests.Platform>
    {
        private const string UserNo = "teacher1";
        private readonly Platform _platform;

        public WorkTests(Platform platform)
        {
            _platform = platform;
            _platform.LogIn();
        }

        /// <summary>The platform stand-in with one account and two apps, the user logged in as the login page does.</summary>
        public class Platform : IDisposable
        {
            public Platform()
            {
                Dir = Path.Combine(Path.GetTempPath(), "welrilix-work-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Dir);
                string dataFile = Path.Combine(Dir, "platform.json");
                File.WriteAllText(dataFile, new JObject
                {
                    ["accounts"] = new JArray(new JObject { ["userName"] = UserNo, ["password"] = "p@ss-1", ["userId"] = UserNo }),
                    ["companyCodes"] = new JArray(new JObject { ["code"] = "1001", ["companyCode"] = "1001", ["companyName"] = "School" }),
                    ["workLogSet"] = new JObject { ["planTime"] = "00:00", ["planTimeEnd"] = "23:59", ["sumaryTime"] = "00:00", ["sumaryTimeEnd"] = "23:59" },
                    ["apps"] = new JObject
                    {
                        ["shortcutMenus"] = new JArray(new JObject { ["id"] = "a1", ["name"] = "课表", ["reqUrl"] = "http://apps.test/timetable" }),
                        ["availableResource"] = new JArray(new JObject { ["id"] = "a2", ["name"] = "资源库", ["reqUrl"] = "http://apps.test/resources" }),
                    },
                }.ToString());
                Server = new PlatformServer.Server(0, dataFile).Start();
            }

            /// <summary>Logs in as the login page does (the services are process-wide, so each test logs in again).</summary>
            public void LogIn()
            {
                DataService.Instance.Init("127.0.0.1:" + Server.Port + "/");
                new Login().InitServices(DataService.Instance.ServerUrl, UserNo, "p@ss-1");
            }

            public string Dir { get; }

            public PlatformServer.Server Server { get; }

            public void Dispose()
            {
                Server.Dispose();
                try { Directory.Delete(Dir, true); } catch { }
            }
        }

        [Fact]
        public void APlanTaskSavedThroughPDCAServiceIsInTodaysPlan()
        {
            string today = DateTime.Now.ToString("yyyy-MM-dd");
            var tasks = new[]
            {
                new JSTXJObRecordDetailDTO { TaskName = "备课", IsImportant = true, CompleteState = 2 },
                new JSTXJObRecordDetailDTO { TaskName = "已完成的任务", CompleteState = 3 },
            };
            foreach (var task in tasks)
            {
                Assert.Equal(1, PDCAService.Instance.AddAndEditOnPlanByModel(today, JsonConvert.SerializeObject(task)).Status);
            }

            var todaysPlan = new PDCATodayNoteViewModel();
            todaysPlan.LoadToday();

            // A finished task is not in today's list; the open one is, with its flags.
            Assert.True(todaysPlan.HasTask);
            var item = Assert.Single(todaysPlan.TaskDataSource);
            Assert.Equal("备课", item.TaskName);
            Assert.True(item.IsImportant);
            Assert.Equal(1, item.Index);
        }

        [Fact]
        public void ACancelledTaskWithoutHoursIsSavedToTheDaysPlan()
        {
            // The server's id marks the task as saved.
            Assert.False(string.IsNullOrEmpty(Im.InProgramDomain<DayRun>("pdca-day").AddCancelledTaskWithoutHours(_platform.Server.Port)));
        }

        /// <summary>A day's plan view, in a domain of its own for the local settings it reads.</summary>
        public class DayRun : MarshalByRefObject
        {
            public string AddCancelledTaskWithoutHours(int platformPort)
            {
                DataService.Instance.Init("127.0.0.1:" + platformPort + "/");
                new Login().InitServices(DataService.Instance.ServerUrl, UserNo, "p@ss-1");
                var day = new PDCATaskViewModel();
                day.SetViewState(PDCAUIStatusEnum.OnPlanView);
                day.OnPlanData = new WelriLix.PlainObject.MvcModel.PDCA.Models.PDCAOnPlan { ThisDate = DateTime.Now.ToString("yyyy-MM-dd") };
                var task = new WelriLix.PlainObject.MvcModel.PDCA.Models.PDCAPlanItemEntity { TaskName = "取消的听课", CompleteState = 3 };
                day.AddPDCAProject = task;
                day.AddNewPdcaProjectCommand.Execute(null);
                return task.Id;
            }
        }

        [Fact]
        public void TheGroupWindowsMeetingBarShowsTheGroupsRunningLive()
        {
            var service = new WelriLix.Services.LiveMettingService();
            Assert.Equal(0, service.CreateMetting(new System.Collections.Hashtable
            {
                ["subject"] = "周会", ["mettingStartTime"] = "2026-12-14 09:00:00", ["mettingExpectedTime"] = 30, ["presenter"] = UserNo,
                ["mettingId"] = "live-1", ["mettingStartTimeType"] = 1, ["creator"] = UserNo, ["groupId"] = "meeting_g1", ["client"] = 1
            }).Status);
            service.MettingStart("live-1", "meeting_g1");

            var bar = new WelriLix.ViewModels.Live.Chat.ChatWinMettingListViewModel("meeting_g1");
            Assert.True(System.Threading.SpinWait.SpinUntil(() => bar.HasMetting, TimeSpan.FromSeconds(10)));
            Assert.Equal("live-1", bar.FirstVideoInfo.Metting.MettingId);
        }

        [Fact]
        public void TheAppCentreIsReadWithTheLoggedInUsersToken()
        {
            string menuUrl = _platform.Server.BaseAddress.TrimEnd('/') + "/third/appCenter/getMenus.htm?access_token={0}&userNo={1}&type={2}";
            // The addresses come with the user's initial data; the login hands them to V8Service
            // as UserInitialHelper does (its local-settings step needs the program's base folder).
            AppInitProxy.Instance.LoadServerData(new UserInitDataModel
            {
                AddressList = new List<UserInitAddress>
                {
                    new UserInitAddress { Key = (int)AddressKeyEnum.V8_JUMP_PAGE, Server = "http://apps.test/sso?token={0}&userNo={1}&url={2}&t={3}&s={4}" },
                    new UserInitAddress { Key = (int)AddressKeyEnum.V8CenterMenuUrl, Server = menuUrl },
                },
            });
            V8Service.Instance.Init(AppInitProxy.Instance.GetServer(AddressKeyEnum.V8_JUMP_PAGE, "跳转指定页面"),
                AppInitProxy.Instance.GetServer(AddressKeyEnum.V8CenterMenuUrl, "v8应用中心菜单地址"),
                AppInitProxy.Instance.GetServer(AddressKeyEnum.ResourceUploadTool, "资源上传工具地址"));

            Assert.False(string.IsNullOrEmpty(V8Service.Instance.Token));
            JObject apps = JObject.Parse(V8Service.Instance.GetAppcenterData(UserNo));
            Assert.Equal(UserNo, (string)apps["userNo"]);
            var quick = apps["shortcutMenus"].ToObject<List<AppCenterInfoModel>>();
            Assert.Equal("http://apps.test/timetable", Assert.Single(quick).Url);

            // The token signed on with is one the platform issued.
            Assert.NotNull(_platform.Server.Data.UserOfToken(V8Service.Instance.Token));
        }
    }
}
