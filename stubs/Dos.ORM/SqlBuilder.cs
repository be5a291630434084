// Stand-in for Dos.ORM (not served here): INSERT / UPDATE / DELETE statements with "?" for every value.
using System.Collections.Generic;
using System.Linq;

namespace Dos.ORM
{
    internal static class SqlBuilder
    {
        public static string Insert(string table, IEnumerable<Field> fields)
        {
            var list = fields.ToList();
            return string.Format("INSERT INTO [{0}] ({1}) VALUES ({2})", table,
                string.Join(", ", list.Select(f => f.QuotedName)),
                string.Join(", ", list.Select(f => "?")));
        }

        public static string Update(string table, IEnumerable<Field> fields, WhereClip where)
        {
            var sql = string.Format("UPDATE [{0}] SET {1}", table,
                string.Join(", ", fields.Select(f => f.QuotedName + " = ?")));
            return where == null ? sql : sql + " WHERE " + where.Sql;
        }

        public static string Delete(string table, WhereClip where)
        {
            var sql = string.Format("DELETE FROM [{0}]", table);
            return where == null ? sql : sql + " WHERE " + where.Sql;
        }

        /// <summary>
        /// The fields with their values, leaving out the identity column, which SQLite fills.
        /// </summary>
        public static List<KeyValuePair<Field, object>> Columns(Entity entity, bool onlyModified)
        {
            var info = EntityInfo.Get(entity.GetType());
            var fields = entity.GetFields();
            var values = entity.GetValues();
            var modified = entity.GetModifyFields().ToList();
            var columns = new List<KeyValuePair<Field, object>>();
            for (int i = 0; i < fields.Length; i++)
            {
                if (info.IsIdentity(fields[i]) || (onlyModified && !modified.Contains(fields[i])))
                {
                    continue;
                }
                columns.Add(new KeyValuePair<Field, object>(fields[i], values[i]));
            }
            return columns;
        }
    }
}
