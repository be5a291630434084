/*
 * Loads and wholesale-replaces the Orgs table, each call with its own DbContext.
 */
using LinqToDB;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Receive;

namespace WelriLix.DataAccess.Db
{
    public class OrganContext
    {
        //获取
        public static IEnumerable<Org> GetOrgs()
        {
            using (var context = new DbContext())
            {
                return context.Orgs.ToList();
            }
        }

        //插入
        public static void InsertOrgs(IEnumerable<Org> orgs)
        {
            using (var context = new DbContext())
            {
                using (var tran = context.BeginTransaction())
                {
                    context.Orgs.Delete();
                    foreach (var org in orgs)
                    {
                        context.Insert(org);
                    }
                    tran.CommitTransaction();
                }
            }
        }
    }
}
