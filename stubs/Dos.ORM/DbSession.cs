// Stand-in for Dos.ORM (not served here): a session on one SQLite database; each call opens its own connection.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Linq.Expressions;

namespace Dos.ORM
{
    public class DbSession
    {
        private readonly string connectionString;

        public DbSession(DatabaseType databaseType, string connectionString)
        {
            // Any DatabaseType but SQLite throws NotSupportedException here, where Dos.ORM opens
            // sessions on several databases.
            if (databaseType != DatabaseType.Sqlite3)
            {
                throw new NotSupportedException(databaseType.ToString());
            }
            this.connectionString = connectionString;
        }

        internal Action<string> Logger { get; private set; }

        /// <summary>
        /// The logger receives the text of every statement run.
        /// </summary>
        public void RegisterSqlLogger(Action<string> logger)
        {
            Logger = logger;
        }

        internal SQLiteConnection OpenConnection()
        {
            var connection = new SQLiteConnection(connectionString);
            connection.Open();
            return connection;
        }

        public DbTrans BeginTransaction()
        {
            return new DbTrans(this, OpenConnection());
        }

        public FromSection<T> From<T>() where T : Entity
        {
            return new FromSection<T>(this);
        }

        public int Insert<T>(T entity) where T : Entity
        {
            var columns = SqlBuilder.Columns(entity, false);
            return Execute(SqlBuilder.Insert(EntityInfo.Get(entity.GetType()).TableName, columns.Select(c => c.Key)),
                columns.Select(c => c.Value).ToList());
        }

        /// <summary>
        /// Sets one column to value on the rows matching where; returns the number of rows changed.
        /// </summary>
        public int Update<T>(Expression<Func<T, object>> field, object value, Expression<Func<T, bool>> where) where T : Entity
        {
            var info = EntityInfo.Get(typeof(T));
            return Update<T>(ExpressionToSql.Column(info, field), value, ExpressionToSql.Where(info, where));
        }

        public int Update<T>(Field field, object value, WhereClip where) where T : Entity
        {
            var values = new List<object> { value };
            values.AddRange(where.Values);
            return Execute(SqlBuilder.Update(EntityInfo.Get(typeof(T)).TableName, new[] { field }, where), values);
        }

        /// <summary>
        /// Writes only the properties that were set on entity.
        /// </summary>
        public int Update<T>(T entity, WhereClip where) where T : Entity
        {
            var columns = SqlBuilder.Columns(entity, true);
            if (!columns.Any())
            {
                return 0;
            }
            var values = columns.Select(c => c.Value).ToList();
            values.AddRange(where.Values);
            return Execute(SqlBuilder.Update(EntityInfo.Get(entity.GetType()).TableName, columns.Select(c => c.Key), where), values);
        }

        public int DeleteAll<T>() where T : Entity
        {
            return Execute(SqlBuilder.Delete(EntityInfo.Get(typeof(T)).TableName, null), new List<object>());
        }

        private int Execute(string sql, IList<object> values)
        {
            using (var connection = OpenConnection())
            {
                return SqlRunner.Execute(connection, null, sql, values, Logger);
            }
        }
    }
}
