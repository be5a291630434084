/*
 * Saves one plan task for today through the PDCAService singleton, reads it back, and deletes it,
 * leaving no task for today on the server. A Status of 1 means success here, unlike the meeting
 * replies. The save's Result is the new task's id.
 */
using System;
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
            // success is passed by ref and set by the call. Assert.Single assumes no other task
            // exists for today on the shared server.
            var tasks = PDCAService.Instance.FindJSTXJObRecordDetailDTOByShowDateAndGet(today, ref success);
            Assert.True(success);
            var read = Assert.Single(tasks);
            Assert.Equal("备课", read.TaskName);
            Assert.Equal(saved.Result.ToString(), read.Id.ToString());
            // Once a task is saved, the date list must mark today as both today and a plan day.
            Assert.Contains(PDCAService.Instance.FindListDateForPC().Result, d => d.IsToday && d.IsPlan);

            Assert.Equal(1, PDCAService.Instance.DeleteDetailsById(read.Id).Status);
        }
    }
}
