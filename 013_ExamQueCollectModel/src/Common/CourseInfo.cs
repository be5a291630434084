using System.Collections.Generic;
using Newtonsoft.Json;

namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 课程
    /// </summary>
    public class CourseInfo
    {
        /// <summary>
        /// 课程Id
        /// </summary>
        [JsonProperty("courseId")]
        public string CourseId { get; set; }
        /// <summary>
        /// 课程名称
        /// </summary>
        [JsonProperty("courseName")]
        public string CourseName { get; set; }
        /// <summary>
        /// 章节列表
        /// </summary>
        [JsonProperty("chapterInfo")]
        public IEnumerable<ChapterInfo> ChapterInfos { get; set; }
    }
}
