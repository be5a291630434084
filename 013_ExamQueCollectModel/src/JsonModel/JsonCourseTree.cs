using System.Collections.Generic;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using Newtonsoft.Json;

namespace ExamQueCollect.Model.JsonModel
{
    /// <summary>
    /// 课程树
    /// </summary>
    public class JsonCourseTree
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
        /// 课程列表
        /// </summary>
        [JsonProperty("result")]
        public IEnumerable<CourseInfo> CourseInfos { get; set; }
    }
}
