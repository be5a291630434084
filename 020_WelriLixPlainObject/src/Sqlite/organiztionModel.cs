/*
 * Maps one organiztion row. ParentOrgNo names another organization's number, RemoveTag is an
 * integer flag, and the creation and change times are 64-bit integers.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 组织机构（organiztion表）
    /// </summary>
    public class organiztionModel
    {
        public Int32 id { get; set; }

        public Double OrdId { get; set; }

        public Int32 OrgType { get; set; }

        public String OrgNo { get; set; }

        public String OrgName { get; set; }

        public String ParentOrgNo { get; set; }

        public String Profile { get; set; }

        public Int32 RemoveTag { get; set; }

        public Int64 CreateTime { get; set; }

        public Int64 ModifyTime { get; set; }
    }
}
