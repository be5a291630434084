using System.Collections.Generic;
using Newtonsoft.Json;

namespace ExamQueCollect.Model.Common
{
    /// <summary>
    /// 章节，下级章节在ChapterInfos中
    /// </summary>
    public class ChapterInfo
    {
        /// <summary>
        /// 章节Id
        /// </summary>
        [JsonProperty("id")]
        public string Id { get; set; }
        /// <summary>
        /// 章节名称
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; }
        /// <summary>
        /// 下级章节
        /// </summary>
        [JsonProperty("children")]
        public IEnumerable<ChapterInfo> ChapterInfos { get; set; }
    }
}
