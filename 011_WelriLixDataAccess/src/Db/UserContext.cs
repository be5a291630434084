/*
 * Reads the Users table and rewrites it as a whole, each call with a fresh DbContext.
 */
using LinqToDB;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Receive;

namespace WelriLix.DataAccess.Db
{
    public class UserContext:DbContext
    {
        public static IEnumerable<User> GetUsers()
        {
            using (DbContext context = new DbContext())
            {
                // ToList materializes the rows before the context is disposed at the end of the
                // using block.
                return context.Users.ToList();
            }
        }

        public static void UpdateUsers(IEnumerable<User> removeUsers, IEnumerable<User> addUsers, IEnumerable<User> updateUsers)
        {
            using (DbContext context = new DbContext())
            {
                using (var tran = context.BeginTransaction())
                {
                    // The whole table is cleared first, so afterwards it holds only the rows
                    // inserted below; an exception before CommitTransaction leaves the clear
                    // uncommitted.
                    context.Users.Delete();
                    foreach (var u in addUsers)
                    {
                        context.Insert(u);
                    }
                    foreach (var u in updateUsers)
                    {
                        context.Insert(u);
                    }
                    foreach (var u in removeUsers)
                    {
                        context.Insert(u);
                    }
                    tran.CommitTransaction();
                }
            }
        }
    }
}
