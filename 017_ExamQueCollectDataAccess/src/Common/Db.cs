/*
 * Holds the single shared ORM session for the SQLite database and the lock object that every
 * data-access method takes before using it.
 */
using Dos.ORM;
using System;
using System.Data.Common;

namespace ExamQueCollect.DataAccess.Common
{
    class Db
    {
        /// <summary>
        /// Created on the first read of Context from the DataSource value at that moment; later
        /// changes to DataSource do not rebuild it.
        /// </summary>
        static DbSession context = null;

        public static DbSession Context
        {
            get
            {
                if (context == null)
                {
                    context = new DbSession(Dos.ORM.DatabaseType.Sqlite3, DataSource);
                    context.RegisterSqlLogger(LogHandel);
                }
                return context;
            }
        }

        public static string DataSource = string.Empty;

        public static object LockContext = new object();

        /// <summary>
        /// Inserts all given entities in one transaction, so either every row is written or none
        /// is; each row uses the entity's own field and value lists.
        /// </summary>
        public static void Insert<T>(params T[] ts) where T : Entity
        {
            lock (LockContext)
            {
                DbTrans dbTrans = Context.BeginTransaction();
                try
                {
                    foreach (var t in ts)
                    {
                        dbTrans.Insert(t.GetFields(), t.GetValues());
                    }
                    // If an insert throws, Close rolls the transaction back, and the lock is
                    // released by the lock statement.
                    dbTrans.Commit();
                }
                finally
                {
                    dbTrans.Close();
                }
            }
        }

        static void LogHandel(string logMsg)
        {
            Console.WriteLine(logMsg);
        }
    }
}
