/*
 * Loads and wholesale-replaces the Relatives table, opening a new DbContext per call.
 */
using LinqToDB;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Receive;

namespace WelriLix.DataAccess.Db
{
    public class RelativeContext
    {
        public static IEnumerable<Rel> GetRels()
        {
            using (var context = new DbContext())
            {
                return context.Relatives.ToList();
            }
        }

        /// <summary>
        /// Deletes all Relatives rows and inserts rels inside one transaction, so an exception
        /// before the commit leaves it uncommitted; an empty rels leaves the table empty.
        /// </summary>
        public static void InsertRels(IEnumerable<Rel> rels)
        {
            using (var context = new DbContext())
            {
                using (var tran = context.BeginTransaction())
                {
                    context.Relatives.Delete();
                    foreach (var r in rels)
                    {
                        context.Insert(r);
                    } 
                    tran.CommitTransaction();
                }
            }

        }
    }
}
