/*
 * Maps a type name to its TypeID by scanning a whole table loaded through AccessDBUtil, caching
 * each loaded table by name in a static dictionary. Each table is loaded once and reused until
 * ClearType drops its entry, after which the next lookup queries it again.
 */
using Reloader.Common;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Reloader.DAL
{
    public static class TypeDbHelper
    {
        /// <summary>
        /// Holds one table per name. A null value means the query returned no table; it is cached
        /// too, so it is not retried until cleared.
        /// </summary>
        static Dictionary<string, System.Data.DataTable> _dict = new Dictionary<string, System.Data.DataTable>();

        public static void ClearType(string tableName)
        {
            if (_dict.ContainsKey(tableName))
            {
                _dict.Remove(tableName);
            }
        }

        public static string GetTypeId(string tableName, string typeName)
        {
            System.Data.DataTable dt = null;
            if (_dict.ContainsKey(tableName))
            {
                dt = _dict[tableName];
            }
            else
            {
                dt = SetTable(tableName);
            }
            return GetTypeId(dt, typeName);
        }


        private static string GetTypeId(System.Data.DataTable dt, string typeName)
        {
            if (dt == null)
            {
                return string.Empty;
            }
            // The first row whose TypeName text equals typeName exactly wins. A DBNull cell yields
            // an empty string, so it matches only an empty typeName.
            var dr = dt.AsEnumerable().FirstOrDefault(m =>
                 {
                     object val = m["TypeName"];
                     if (val == null)
                         return false;
                     return val.ToString() == typeName;
                 });
            if (dr == null)
            {
                return string.Empty;
            }
            return dr["TypeID"]?.ToString() ?? string.Empty;
        }
        private static System.Data.DataTable SetTable(string tableName)
        {
            // An invalid name returns null and is not cached. The name is concatenated straight
            // into the SQL below.
            if (!IsValidTableName(tableName))
            {
                return null;
            }
            var ds = AccessDBUtil.ExecuteQuery("select * from " + tableName);
            System.Data.DataTable dt = null;
            if (ds.Tables.Count > 0)
            {
                dt = ds.Tables[0];
            }
            _dict[tableName] = dt;


            return dt;
        }

        private static bool IsValidTableName(string tableName)
        {
            if (string.IsNullOrEmpty(tableName))
            {
                return false;
            }
            return tableName.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

    }
}
