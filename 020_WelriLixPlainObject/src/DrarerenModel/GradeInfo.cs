/*
 * The grade accepts either "gradeId"/"gradeName" or the inherited "id"/"name" keys, and its GetId
 * and GetName overrides prefer the grade-specific field, so callers going through IGetId/IGetName
 * work with either shape.
 */
namespace WelriLix.PlainObject.DrarerenModel
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 年级，以及年级下的行政班级
    /// </summary>
    public class GradeInfo : IdNameInfo
    {
        [JsonProperty("gradeId")]
        public string GradeId { get; set; }

        [JsonProperty("gradeName")]
        public string GradeName { get; set; }

        [JsonProperty("adminClassInfo")]
        public List<AdminClassInfo> AdminClassInfo { get; set; }

        public override string GetId()
        {
            // E.g. JSON with only "id":"g7" leaves GradeId null, so this returns "g7"; an empty
            // GradeId is not null and is returned as is.
            return GradeId ?? Id;
        }

        public override string GetName()
        {
            return GradeName ?? Name;
        }
    }

    /// <summary>
    /// 行政班级
    /// </summary>
    public class AdminClassInfo : IdNameInfo
    {
        /// <summary>
        /// 班级所属的组织机构编号
        /// </summary>
        [JsonProperty("orgNo")]
        public string OrgNo { get; set; }
    }
}
