/*
 * Reads the relative table and replaces it wholesale, with the delete and all inserts in one
 * transaction so the table is swapped as a unit.
 */
using System.Collections.Generic;
using System.Linq;
using LinqToDB;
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

        public static void InsertRels(IEnumerable<Rel> rels)
        {

            using (var context = new DbContext())
            {
                using (var transaction = context.BeginTransaction(true))
                {
                    // An empty rels leaves the table empty.
                    context.Relatives.Delete();
                    foreach (var rel in rels)
                    {
                        context.Insert(rel);
                    }

                    transaction.CommitTransaction();
                }
            }
        }
    }
}
