// Stand-in for Dos.ORM (not served here): In(...) for use inside lambda conditions, translated to SQL IN.
using System.Linq;

namespace Dos.ORM
{
    public static class ExpressionExtension
    {
        public static bool In(this object key, params object[] values)
        {
            return values.Any(v => Equals(v, key));
        }
    }
}
