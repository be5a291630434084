using System.Collections.Generic;
using Newtonsoft.Json;

namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 专业
    /// </summary>
    public class SpecialtyInfo
    {
        /// <summary>
        /// 专业Id
        /// </summary>
        [JsonProperty("specialtyId")]
        public string SpecialtyId { get; set; }
        /// <summary>
        /// 专业名称
        /// </summary>
        [JsonProperty("specialtyName")]
        public string SpecialtyName { get; set; }
        /// <summary>
        /// 课程列表
        /// </summary>
        [JsonProperty("courseInfo")]
        public IEnumerable<CourseInfo> CourseInfos { get; set; }
    }
}
