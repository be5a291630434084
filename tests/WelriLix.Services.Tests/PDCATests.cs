using System;
using WelriLix.Common.Common.PDCA;
using WelriLix.PlainObject.MvcModel.PDCA;
using WelriLix.Services.PDCA;
using Newtonsoft.Json;
using Xunit;

namespace WelriLix.Services.Tests
{
    public class PDCATests : IClassFixture<Platform>
    {
        private readonly Platform _platform;

        public PDCATests(Platform platform)
        {
            _platform = platform;
            _platform.Login();
        }

        [Fact]
        public void APlanTaskSavedIsReadBackAndDeleted()
        {
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            var task = new JSTXJObRecordDetailDTO { TaskName = "备课", ConsumptionTime = 2 };

            var saved = PDCAService.Instance.AddAndEditOnPlanByModel(today, JsonConvert.SerializeObject(task));
            Assert.Equal(1, saved.Status);

            bool success = false;
            var tasks = PDCAService.Instance.FindJSTXJObRecordDetailDTOByShowDateAndGet(today, ref success);
            Assert.True(success);
            var read = Assert.Single(tasks);
            Assert.Equal("备课", read.TaskName);
            Assert.Equal(saved.Result.ToString(), read.Id.ToString());
            Assert.Contains(PDCAService.Instance.FindListDateForPC().Result, d => d.IsToday && d.IsPlan);

            Assert.Equal(1, PDCAService.Instance.DeleteDetailsById(read.Id).Status);
            Assert.NotEqual(1, PDCAService.Instance.DeleteDetailsById(read.Id).Status);
        }

        [Fact]
        public void PlanRuleFollowsTheDeadlines()
        {
            string Day(int offset) => DateTime.Today.AddDays(offset).ToString("yyyy-MM-dd");

            Assert.Equal(-1, PDCAHelper.CheckPlanRule(Day(-1), "00:00", "23:59"));
            Assert.Equal(2, PDCAHelper.CheckPlanRule(Day(0), "00:00", "00:00"));
            Assert.Equal(1, PDCAHelper.CheckPlanRule(Day(1), "00:00", "10:00"));
            Assert.Equal(0, PDCAHelper.CheckPlanRule(Day(2), "00:00", "10:00"));
        }

        [Fact]
        public void SummaryIsOpenFromTheDayUntilTheNextDaysDeadline()
        {
            Assert.Equal(1, PDCAHelper.GetSummaryState(DateTime.Today.AddDays(-1), "00:00", "23:59"));
            Assert.Equal(-1, PDCAHelper.GetSummaryState(DateTime.Today.AddDays(-2), "00:00", "23:59"));
            Assert.Equal(0, PDCAHelper.GetSummaryState(DateTime.Today.AddDays(1), "00:00", "23:59"));
        }
    }
}
