using System.Collections.Generic;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using Newtonsoft.Json;

namespace ExamQueCollect.Model.JsonModel
{
    /// <summary>
    /// 专业树
    /// </summary>
    public class JsonSpecialtyTree
    {
        /// <summary>
        /// 结果信息
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }
        /// <summary>
        /// 状态
        /// </summary>
        [JsonProperty("status")]
        public JsonMessageStatus Status { get; set; }
        /// <summary>
        /// 专业列表
        /// </summary>
        [JsonProperty("result")]
        public IEnumerable<SpecialtyInfo> SpecialtyInfos { get; set; }
    }
}
