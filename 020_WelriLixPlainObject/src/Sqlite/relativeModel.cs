/*
 * Maps one relative row that links orgNo to userNo with a relation type. It holds the same fields
 * as RelativeMvcModel, but removeTag is an integer here and a bool there.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 机构与用户的关系（relative表）
    /// </summary>
    public class relativeModel
    {
        public Int32 id { get; set; }

        public String orgNo { get; set; }

        public String userNo { get; set; }

        public String relationType { get; set; }

        public Double OrdId { get; set; }

        public Int64 createTime { get; set; }

        public Int64 modifyTime { get; set; }

        public Int32 removeTag { get; set; }
    }
}
