/*
 * Equality comparer that matches IGetId objects by their GetId strings using ordinal ==. A null
 * object on either side never matches, not even another null.
 */
using System.Collections.Generic;

namespace WelriLix.PlainObject.Common
{
    public class IdEquality : IEqualityComparer<IGetId>
    {
        public static IdEquality Default { get { return new IdEquality(); }}
        public bool Equals(IGetId x, IGetId y)
        {
            if (x == null || y == null)
            {
                return false;
            }

            return x.GetId() == y.GetId();
        }

        public int GetHashCode(IGetId obj)
        {
            // A null id hashes to 0, which agrees with Equals, because two null ids compare equal.
            return obj.GetId()?.GetHashCode() ?? 0;
        }
    }
}
