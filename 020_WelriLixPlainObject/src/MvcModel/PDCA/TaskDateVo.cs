namespace WelriLix.PlainObject.MvcModel.PDCA
{
    using Newtonsoft.Json;

    /// <summary>
    /// 工作计划的一天
    /// </summary>
    public class TaskDateVo
    {
        /// <summary>
        /// 日期 yyyy-MM-dd
        /// </summary>
        [JsonProperty("date")]
        public string Date { get; set; }

        /// <summary>
        /// 显示名称（如“今天”）
        /// </summary>
        [JsonProperty("alias")]
        public string Alias { get; set; }

        [JsonProperty("isToday")]
        public bool IsToday { get; set; }

        /// <summary>
        /// 是否已做计划
        /// </summary>
        [JsonProperty("isPlan")]
        public bool IsPlan { get; set; }

        /// <summary>
        /// 是否已总结
        /// </summary>
        [JsonProperty("isSummary")]
        public bool IsSummary { get; set; }

        /// <summary>
        /// 总结状态：1 已计划，2 已总结，3 延期未总结
        /// </summary>
        [JsonProperty("summaryState")]
        public int SummaryState { get; set; }
    }
}
