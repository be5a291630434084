/*
 * One page of the student query: it extends PageInfo<StudentInfo> with a lastPage flag, and each
 * student splits into a baseInfo object for identity and an archivesInfo object for class
 * placement.
 */
namespace WelriLix.PlainObject.DrarerenModel
{
    using Newtonsoft.Json;
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 学生分页查询的结果
    /// </summary>
    public class StudentResultInfo : PageInfo<StudentInfo>
    {
        /// <summary>
        /// Read from the server's "lastPage" key; a caller fetching pages in turn can stop once it
        /// is true.
        /// </summary>
        [JsonProperty("lastPage")]
        public bool LastPage { get; set; }
    }

    /// <summary>
    /// 学生：基本信息和学籍信息
    /// </summary>
    public class StudentInfo
    {
        /// <summary>
        /// Stays null when the JSON lacks "baseInfo", so readers should check before use.
        /// </summary>
        [JsonProperty("baseInfo")]
        public StudentBaseInfo BaseInfo { get; set; }

        /// <summary>
        /// Likewise null when "archivesInfo" is absent.
        /// </summary>
        [JsonProperty("archivesInfo")]
        public StudentArchivesInfo ArchivesInfo { get; set; }
    }

    public class StudentBaseInfo
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 男/女
        /// </summary>
        [JsonProperty("gender")]
        public string Gender { get; set; }
    }

    public class StudentArchivesInfo
    {
        [JsonProperty("adminClassId")]
        public string AdminClassId { get; set; }

        [JsonProperty("adminClassName")]
        public string AdminClassName { get; set; }

        [JsonProperty("grade")]
        public string Grade { get; set; }
    }
}
