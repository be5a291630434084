/*
 * JSON shape for a dimension: its id and name come from IdNameInfo, and its organizations arrive
 * as a flat list whose tree is rebuilt by linking each ParentOrgNo to another entry's OrgNo.
 */
namespace WelriLix.PlainObject.DrarerenModel
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// 组织机构维度，以及维度下的组织机构
    /// </summary>
    public class DimensionInfo : IdNameInfo
    {
        [JsonProperty("orgInfo")]
        public List<StudentOrganInfo> OrgInfo { get; set; }
    }

    /// <summary>
    /// 组织机构（学校、校区、部门…）
    /// </summary>
    public class StudentOrganInfo
    {
        [JsonProperty("orgNo")]
        public string OrgNo { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// 机构类型，如“校区”
        /// </summary>
        [JsonProperty("orgType")]
        public string OrgType { get; set; }

        /// <summary>
        /// Matches another StudentOrganInfo's OrgNo in the same list.
        /// </summary>
        [JsonProperty("parentOrgNo")]
        public string ParentOrgNo { get; set; }

        [JsonProperty("sequence")]
        public string Sequence { get; set; }
    }
}
