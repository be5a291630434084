/*
 * Equality comparer that treats two IGetId objects as equal when their GetId strings match, for
 * hashed sets, dictionaries or Distinct.
 */
namespace WelriLix.PlainObject.Common
{
    using System.Collections.Generic;

    public class IdEquality : IEqualityComparer<IGetId>
    {
        public static IdEquality Instance
        {
            get { return new IdEquality(); }
        }

        public bool Equals(IGetId x, IGetId y)
        {
            // A null on either side is never equal, even null against null.
            if (x == null || y == null)
            {
                return false;
            }

            return object.Equals(x.GetId(), y.GetId());
        }

        public int GetHashCode(IGetId obj)
        {
            string id = obj == null ? null : obj.GetId();
            return id == null ? 0 : id.GetHashCode();
        }
    }
}
