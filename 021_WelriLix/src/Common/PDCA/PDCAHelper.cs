using System;
using WelriLix.Services.PDCA;

namespace WelriLix.Common.Common.PDCA
{
    /// <summary>
    /// 工作计划的时间规则。计划：某天 D 的计划从 D-1 的 planTime 开放，到 D 的 planTimeEnd 截止；
    /// 总结：从 D 的 sumaryTime 开放，到 D+1 的 sumaryTimeEnd 截止。时间为 HH:mm，未设置时开始按 00:00、截止按 23:59:59。
    /// </summary>
    public static class PDCAHelper
    {
        /// <summary>
        /// 按平台的工作日志设置检查计划规则
        /// </summary>
        public static int CheckPlanRule(string date)
        {
            var rule = PDCAService.Instance.FindWorkLogSet();
            return CheckPlanRule(date, rule.PlanTime, rule.PlanTimeEnd);
        }

        /// <summary>
        /// 计划规则：0 计划尚未开放，1 截止前（可做计划），2 当天已过截止时间（计划外），-1 当天已过（超时）
        /// </summary>
        public static int CheckPlanRule(string date, string planTime, string planTimeEnd)
        {
            if (!DateTime.TryParse(date, out DateTime day))
            {
                return -1;
            }
            var now = DateTime.Now;
            if (now.Date > day.Date)
            {
                return -1;
            }
            if (now < day.Date.AddDays(-1) + GetTime(planTime, TimeSpan.Zero))
            {
                return 0;
            }
            return now <= day.Date + GetTime(planTimeEnd, EndOfDay) ? 1 : 2;
        }

        /// <summary>
        /// 总结状态：0 尚未开放，1 可以总结，-1 已过截止时间
        /// </summary>
        public static int GetSummaryState(DateTime date, string sumaryTime, string sumaryTimeEnd)
        {
            var now = DateTime.Now;
            if (now < date.Date + GetTime(sumaryTime, TimeSpan.Zero))
            {
                return 0;
            }
            return now <= date.Date.AddDays(1) + GetTime(sumaryTimeEnd, EndOfDay) ? 1 : -1;
        }

        private static readonly TimeSpan EndOfDay = new TimeSpan(23, 59, 59);

        private static TimeSpan GetTime(string time, TimeSpan defaultTime)
        {
            return TimeSpan.TryParse(time, out TimeSpan value) && value >= TimeSpan.Zero && value < TimeSpan.FromDays(1) ? value : defaultTime;
        }
    }
}
