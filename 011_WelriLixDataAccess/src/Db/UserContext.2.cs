/*
 * Reads the user table and rewrites it from three caller-supplied lists.
 */
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
using WelriLix.Common.Receive;

namespace WelriLix.DataAccess.Db
{
    public class UserContext : DbContext
    {
        public static IEnumerable<User> GetUsers()
        {
            using (var context = new DbContext())
            {
                return context.Users.ToList();
            }
        }

        public static void UpdateUsers(IEnumerable<User> removeUsers, IEnumerable<User> addUsers, IEnumerable<User> updateUsers)
        {
            using (var context = new DbContext())
            {
                using (var transaction = context.BeginTransaction(true))
                {
                    // All users are deleted, then the three lists are inserted in order within one
                    // transaction. removeUsers are inserted too, so their rows stay with whatever
                    // fields the caller set, and users in none of the lists disappear.
                    context.Users.Delete();

                    foreach (var user in addUsers)
                    {
                        context.Insert(user);
                    }
                    foreach (var user in updateUsers)
                    {
                        context.Insert(user);
                    }
                    foreach (var user in removeUsers)
                    {
                        context.Insert(user);
                    }

                    transaction.CommitTransaction();
                }
            }
        }


    }
}
