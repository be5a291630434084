/*
 * Three IEqualityComparer implementations make organisations, users and user-organisation
 * relations equal by their number fields instead of by reference, for hashing collections and LINQ
 * set operators. All three treat the same reference as equal and a single null as unequal. Each
 * hashes from the same fields that its Equals compares.
 */
using System.Collections.Generic;
using WelriLix.Common.Receive;

namespace WelriLix.Common.IEqualityComparer
{
    /// <summary>
    /// 按机构号比较机构
    /// </summary>
    public class OrgListEquality : IEqualityComparer<Org>
    {
        public bool Equals(Org x, Org y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.OrgNo == y.OrgNo;
        }

        public int GetHashCode(Org obj)
        {
            // A null object and a null OrgNo both hash to 0, and equal OrgNo values always give
            // equal hashes.
            return obj == null || obj.OrgNo == null ? 0 : obj.OrgNo.GetHashCode();
        }
    }

    /// <summary>
    /// 按用户号比较用户
    /// </summary>
    public class UserListEquality : IEqualityComparer<User>
    {
        public bool Equals(User x, User y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.UserNo == y.UserNo;
        }

        public int GetHashCode(User obj)
        {
            return obj == null || obj.UserNo == null ? 0 : obj.UserNo.GetHashCode();
        }
    }

    /// <summary>
    /// 按机构号和用户号比较用户与机构的关系
    /// </summary>
    public class RelListEquality : IEqualityComparer<Rel>
    {
        public bool Equals(Rel x, Rel y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (x == null || y == null)
            {
                return false;
            }
            return x.OrgNo == y.OrgNo && x.UserNo == y.UserNo;
        }

        public int GetHashCode(Rel obj)
        {
            // Null numbers hash as empty strings joined with "/", so OrgNo "A" and UserNo "B" hash
            // as "A/B". A null and an empty number then share a hash while Equals still tells them
            // apart, which hashing permits.
            return obj == null ? 0 : ((obj.OrgNo ?? string.Empty) + "/" + (obj.UserNo ?? string.Empty)).GetHashCode();
        }
    }
}
