/*
 * Carries one link between a person and an organization: UserNo and OrgNo with a relation type,
 * integer creation and change times, and a removal flag.
 */
namespace WelriLix.PlainObject.MvcModel
{
    /// <summary>
    /// 人员与机构的关系
    /// </summary>
    public class RelativeMvcModel
    {
        public int Id { get; set; }

        public double OrdId { get; set; }

        public string OrgNo { get; set; }

        public string UserNo { get; set; }

        public string RelationType { get; set; }

        public long CreateTime { get; set; }

        public long ModifyTime { get; set; }

        public bool RemoveTag { get; set; }
    }
}
