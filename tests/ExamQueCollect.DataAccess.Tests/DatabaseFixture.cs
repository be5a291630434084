/*
 * Makes a fresh folder under the temp path holding a database created by CreateSqlite. Scalar runs
 * raw SQL against that file, and Dispose removes the folder.
 */
using System;
using System.Data.SQLite;
using System.IO;
using ExamQueCollect.DataAccess.Common;

namespace ExamQueCollect.DataAccess.Tests
{
    /// <summary>
    /// One temp database for the process: the data access keeps one session, bound to the first
    /// file CreateSqlite names.
    /// </summary>
    public class DatabaseFixture : IDisposable
    {
        public DatabaseFixture()
        {
            // The "N" format gives 32 hex digits with no dashes, so every run gets its own folder
            // name.
            Dir = Path.Combine(Path.GetTempPath(), "eqc-dal-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Dir);
            DbFile = Path.Combine(Dir, "user.db");
            CreateSqliteHelper.CreateSqlite(DbFile);
        }

        public string Dir { get; private set; }

        public string DbFile { get; private set; }

        public object Scalar(string sql, params object[] values)
        {
            // Each call opens its own connection and closes it on return.
            using (var connection = new SQLiteConnection(new SQLiteConnectionStringBuilder { DataSource = DbFile }.ToString()))
            {
                connection.Open();
                using (var command = connection.CreateCommand())
                {
                    command.CommandText = sql;
                    for (int i = 0; i < values.Length; i++)
                    {
                        // Values are bound by position as @p0, @p1 and so on, so the SQL must use
                        // those names.
                        command.Parameters.AddWithValue("@p" + i, values[i]);
                    }
                    return command.ExecuteScalar();
                }
            }
        }

        public void Dispose()
        {
            try
            {
                // An IOException, for example from a file still held open, is swallowed and the
                // folder is left behind.
                Directory.Delete(Dir, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
