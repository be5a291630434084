/*
 * Stores organisation data in the org, relative and user tables, each rebuilt from a received
 * JsonOrganizaion or a given list. UpdateOrgan runs three transactions in turn on one context,
 * each clearing a table and inserting the incoming rows, all inside a CalcRunningTime scope. Users
 * absent from the incoming data are not lost but written back with RemoveTag set to 1.
 */
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Common;
using WelriLix.Common.Receive;
using LinqToDB;

namespace WelriLix.DataAccess.Db
{
    public class OrganContext
    {
        public static IEnumerable<Org> GetOrgs()
        {
            using (var context = new DbContext())
            {
                return context.Orgs.ToList();
            }
        }

        public static void UpdateOrgan(JsonOrganizaion json)
        {
            using (new CalcRunningTime("UpdateOrgan"))
            {
                using (var context = new DbContext())
                {
                    using (var transaction = context.BeginTransaction(true))
                    {
                        // The table is cleared even when json or its list is null, leaving it
                        // empty.
                        context.Orgs.Delete();

                        if (json?.LstOrgan != null)
                        {
                            foreach (var org in json.LstOrgan)
                            {
                                context.Insert(org);
                            }
                        }

                        transaction.CommitTransaction();
                    }

                    using (var transaction = context.BeginTransaction(true))
                    {
                        context.Relatives.Delete();

                        if (json?.LstRel != null)
                        {
                            foreach (var rel in json.LstRel)
                            {
                                context.Insert(rel);
                            }
                        }

                        transaction.CommitTransaction();
                    }

                    // Read before the delete so that users missing from the incoming list can be
                    // kept. Example: existing U1 and U2, incoming U1; U1 is inserted as received
                    // and U2 is reinserted with RemoveTag 1.
                    var existUser = context.Users.ToList();
                    using (var transaction = context.BeginTransaction(true))
                    {
                        context.Users.Delete();
                        if (json?.LstUser != null)
                        {
                            foreach (var user in json.LstUser)
                            {
                                context.Insert(user);
                                // Matching uses GetId(), not object identity.
                                existUser.RemoveAll(m => m.GetId() == user.GetId());
                            }
                        }

                        if (existUser.Any())
                        {
                            foreach (var user in existUser)
                            {
                                user.RemoveTag = 1;
                                context.Insert(user);
                            }
                        }

                        transaction.CommitTransaction();
                    }
                }
            }
        }

        public static void InsertOrgs(IEnumerable<Org> orgs)
        {
            using (var context = new DbContext())
            {
                using (var transaction = context.BeginTransaction(true))
                {
                    // Full replace: an empty orgs leaves the table empty.
                    context.Orgs.Delete();
                    foreach (var org in orgs)
                    {
                        context.Insert(org);
                    }

                    transaction.CommitTransaction();
                }
            }
        }
    }
}
