// Stand-in for Dos.ORM (not served here): a SELECT on one entity's table.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;

namespace Dos.ORM
{
    /// <summary>
    /// Only Where, ToList and ToFirst exist here; the real FromSection also offers ordering and
    /// paging, so code calling those will not build against this stub.
    /// </summary>
    public class FromSection<T> where T : Entity
    {
        private readonly DbSession session;
        private readonly EntityInfo info;
        private WhereClip where;

        internal FromSection(DbSession session)
        {
            this.session = session;
            info = EntityInfo.Get(typeof(T));
        }

        public FromSection<T> Where(Expression<Func<T, bool>> lambdaWhere)
        {
            var clip = ExpressionToSql.Where(info, lambdaWhere);
            where = where == null ? clip : WhereClip.Combine(where, "AND", clip);
            return this;
        }

        public List<T> ToList()
        {
            return Select(null);
        }

        /// <summary>
        /// The first matching row, or null when none matches.
        /// </summary>
        public T ToFirst()
        {
            return Select(1).FirstOrDefault();
        }

        private List<T> Select(int? top)
        {
            var sql = "SELECT * FROM " + info.QuotedTable;
            var values = new List<object>();
            if (where != null)
            {
                sql += " WHERE " + where.Sql;
                values.AddRange(where.Values);
            }
            if (top.HasValue)
            {
                sql += " LIMIT " + top.Value;
            }
            using (var connection = session.OpenConnection())
            {
                return SqlRunner.Query(connection, sql, values, session.Logger)
                    .Select(row => (T)info.CreateEntity(row))
                    .ToList();
            }
        }
    }
}
