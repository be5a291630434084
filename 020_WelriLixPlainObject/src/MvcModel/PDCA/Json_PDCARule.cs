namespace WelriLix.PlainObject.MvcModel.PDCA
{
    using Newtonsoft.Json;

    /// <summary>
    /// 工作日志设置：计划和总结的时间规则（时间为 HH:mm）
    /// </summary>
    public class Json_PDCARule
    {
        /// <summary>
        /// 计划开始时间（前一天）
        /// </summary>
        [JsonProperty("planTime")]
        public string PlanTime { get; set; }

        /// <summary>
        /// 计划截止时间（当天）
        /// </summary>
        [JsonProperty("planTimeEnd")]
        public string PlanTimeEnd { get; set; }

        /// <summary>
        /// 总结开始时间（当天）
        /// </summary>
        [JsonProperty("sumaryTime")]
        public string SumaryTime { get; set; }

        /// <summary>
        /// 总结截止时间（第二天）
        /// </summary>
        [JsonProperty("sumaryTimeEnd")]
        public string SumaryTimeEnd { get; set; }
    }
}
