/*
 * Opens a LinqToDB context over SQLite and exposes five typed tables. The connection string is
 * process-wide static state, so DbConnectString must be assigned before any DbContext is
 * constructed. Every instance then connects to the same file.
 */
using System.Diagnostics;
using LinqToDB.Data;
using LinqToDB.DataProvider.SQLite;
using WelriLix.Common.Receive;
using LinqToDB;
using System.Data.SQLite;
namespace WelriLix.DataAccess.Db
{
    public class DbContext : LinqToDB.DataContext
    {
        private static string _dbConnectString;

        static DbContext()
        {
            // Tracing is switched on at Info, but the next line replaces the writer with an empty
            // lambda, so every trace line is dropped.
            DataConnection.TurnTraceSwitchOn(TraceLevel.Info);
            DataConnection.WriteTraceLine = (message, displayName) => { };
        }

        public static string DbConnectString
        {
            set
            {
                // Only the data source is set, and the builder renders the path as a full
                // connection string.
                var sqLiteConnectionStringBuilder = new SQLiteConnectionStringBuilder
                {
                    DataSource = value,
                };
                _dbConnectString = sqLiteConnectionStringBuilder.ToString();
            }
        }
        /// <summary>
        /// The static string is read at construction, so a context built before DbConnectString is
        /// set gets null.
        /// </summary>
        public DbContext()
            : base(new SQLiteDataProvider(), _dbConnectString)
        {
        }

        public ITable<Org> Orgs
        {
            get { return this.GetTable<Org>(); }
        }

        public ITable<Rel> Relatives
        {
            get { return this.GetTable<Rel>(); }
        }

        public ITable<User> Users
        {
            get { return this.GetTable<User>(); }
        }

        public ITable<Group> Groups
        {
            get { return this.GetTable<Group>(); }
        }

        public ITable<Member> GroupMembers
        {
            get { return this.GetTable<Member>(); }
        }
    }
}
