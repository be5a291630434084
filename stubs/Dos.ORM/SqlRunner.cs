// Stand-in for Dos.ORM (not served here): runs one parameterised statement on an open SQLite connection.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;

namespace Dos.ORM
{
    /// <summary>
    /// Every statement here runs on a SQLite connection, whereas the real Dos.ORM chooses its
    /// provider by database type, such as SQL Server, MySQL or Oracle.
    /// </summary>
    internal static class SqlRunner
    {
        public static int Execute(SQLiteConnection connection, SQLiteTransaction transaction, string sql,
            IList<object> values, Action<string> logger)
        {
            using (var command = CreateCommand(connection, transaction, sql, values, logger))
            {
                return command.ExecuteNonQuery();
            }
        }

        public static List<IDictionary<string, object>> Query(SQLiteConnection connection, string sql,
            IList<object> values, Action<string> logger)
        {
            var rows = new List<IDictionary<string, object>>();
            using (var command = CreateCommand(connection, null, sql, values, logger))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        row[reader.GetName(i)] = reader.GetValue(i);
                    }
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>
        /// Each "?" in the SQL becomes a named parameter, numbered in order of the values.
        /// </summary>
        private static SQLiteCommand CreateCommand(SQLiteConnection connection, SQLiteTransaction transaction,
            string sql, IList<object> values, Action<string> logger)
        {
            var command = connection.CreateCommand();
            command.Transaction = transaction;
            var text = new StringBuilder();
            int index = 0;
            foreach (var c in sql)
            {
                if (c == '?')
                {
                    var name = "@p" + index;
                    text.Append(name);
                    command.Parameters.AddWithValue(name, DbValue.ToDb(values[index]));
                    index++;
                }
                else
                {
                    text.Append(c);
                }
            }
            command.CommandText = text.ToString();
            if (logger != null)
            {
                logger(command.CommandText);
            }
            return command;
        }
    }
}
