// Stand-in for Dos.ORM (not served here): a WHERE condition whose values travel as SQL parameters ("?" marks each one).
using System.Collections.Generic;
using System.Linq;

namespace Dos.ORM
{
    /// <summary>
    /// Here clips are joined only through Combine and lambda conditions; the real WhereClip also
    /// joins them with the &amp; and | operators.
    /// </summary>
    public class WhereClip
    {
        internal WhereClip(string sql, params object[] values)
        {
            Sql = sql;
            Values = new List<object>(values);
        }

        internal string Sql { get; private set; }

        internal List<object> Values { get; private set; }

        internal static WhereClip In(string column, object[] values)
        {
            if (values.Length == 0)
            {
                return new WhereClip("1 = 0");
            }
            return new WhereClip(column + " IN (" + string.Join(", ", values.Select(v => "?")) + ")", values);
        }

        internal static WhereClip Combine(WhereClip left, string op, WhereClip right)
        {
            var clip = new WhereClip("(" + left.Sql + " " + op + " " + right.Sql + ")");
            clip.Values.AddRange(left.Values);
            clip.Values.AddRange(right.Values);
            return clip;
        }
    }
}
