// Stand-in for Dos.ORM (not served here): statements run in one SQLite transaction until Commit; Close ends it.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;

namespace Dos.ORM
{
    public class DbTrans
    {
        private readonly DbSession session;
        private SQLiteConnection connection;
        private SQLiteTransaction transaction;

        internal DbTrans(DbSession session, SQLiteConnection connection)
        {
            this.session = session;
            this.connection = connection;
            transaction = connection.BeginTransaction();
        }

        /// <summary>
        /// Inserts one row into the table the fields belong to.
        /// </summary>
        public int Insert(Field[] fields, object[] values)
        {
            return Execute(SqlBuilder.Insert(fields[0].TableName, fields), values.ToList());
        }

        public int Delete<T>(Expression<Func<T, bool>> where) where T : Entity
        {
            var info = EntityInfo.Get(typeof(T));
            var clip = ExpressionToSql.Where(info, where);
            return Execute(SqlBuilder.Delete(info.TableName, clip), clip.Values);
        }

        /// <summary>
        /// Writes every mapped property of entity to the rows matching where.
        /// </summary>
        public int UpdateAll<T>(T entity, Expression<Func<T, bool>> where) where T : Entity
        {
            var info = EntityInfo.Get(entity.GetType());
            var clip = ExpressionToSql.Where(info, where);
            var columns = SqlBuilder.Columns(entity, false);
            var values = columns.Select(c => c.Value).ToList();
            values.AddRange(clip.Values);
            return Execute(SqlBuilder.Update(info.TableName, columns.Select(c => c.Key), clip), values);
        }

        public void Commit()
        {
            transaction.Commit();
            transaction = null;
        }

        /// <summary>
        /// Rolls back what was not committed and closes the connection.
        /// </summary>
        public void Close()
        {
            if (transaction != null)
            {
                transaction.Rollback();
                transaction = null;
            }
            if (connection != null)
            {
                connection.Dispose();
                connection = null;
            }
        }

        /// <summary>
        /// A failed statement rolls the whole transaction back and closes it, so the database is
        /// not left locked by a transaction nobody will end.
        /// </summary>
        private int Execute(string sql, IList<object> values)
        {
            try
            {
                return SqlRunner.Execute(connection, transaction, sql, values, session.Logger);
            }
            catch
            {
                Close();
                throw;
            }
        }
    }
}
