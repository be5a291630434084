/*
 * Gives LINQ to DB access to a SQLite database through the System.Data.SQLite provider. The static
 * DbConnectString setter stores the connection string, and every new DbContext opens with that
 * stored value. The setter must therefore run before any instance is created. Each table property
 * returns the typed table for one entity type.
 */
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.DataProvider.SQLite;
using System.Data.SQLite;
using WelriLix.Common.Receive;
using System.Diagnostics;

namespace WelriLix.DataAccess.Db
{
    /// <summary>
    /// 与 db 事务
    /// </summary>
    public class DbContext : LinqToDB.DataContext
    {
        private static string _dbConnectString;
        public static string DbConnectString
        {
            set
            {
                // Only the data source is set, so the stored string holds the file path and leaves
                // all other builder options at their defaults.
                SQLiteConnectionStringBuilder cs = new SQLiteConnectionStringBuilder();
                cs.DataSource = value;
                _dbConnectString = cs.ToString();
            }
        }

        /// <summary>
        /// 不显示 linq2db 日志
        /// </summary>
        static DbContext()
        {
            DataConnection.TurnTraceSwitchOn(TraceLevel.Info);
            // Tracing is switched on, but every message goes to this empty delegate, so nothing is
            // written anywhere.
            DataConnection.WriteTraceLine = delegate (string message, string displayName, TraceLevel level) { };
        }

        public DbContext()
            : base(SQLiteTools.GetDataProvider(SQLiteProvider.System), _dbConnectString)
        {
        }

        public ITable<Org> Orgs { get { return this.GetTable<Org>(); } }

        public ITable<Rel> Relatives { get { return this.GetTable<Rel>(); } }

        public ITable<User> Users { get { return this.GetTable<User>(); } }

        public ITable<Group> Groups { get { return this.GetTable<Group>(); } }
        
        public ITable<Member> GroupMembers { get { return this.GetTable<Member>(); } }
    }
}
