/*
 * An organization record without JSON attributes; CreateTime and ModifyTime are longs, OrdId is a
 * double, and ParentOrgNo is a string like OrgNo.
 */
namespace WelriLix.PlainObject.MvcModel
{
    /// <summary>
    /// 机构
    /// </summary>
    public class OrganMvcModel
    {
        public int Id { get; set; }

        public int OrgType { get; set; }

        public long CreateTime { get; set; }

        public bool RemoveTag { get; set; }

        public double OrdId { get; set; }

        public string OrgNo { get; set; }

        public string OrgName { get; set; }

        public long ModifyTime { get; set; }

        public string ParentOrgNo { get; set; }

        public string Profile { get; set; }
    }
}
