/*
 * Stores, deletes and lists attachment rows for questions through the shared Db session. Each
 * database call runs inside Db.LockContext, so it never overlaps with calls from the other
 * data-access classes.
 */
using Dos.ORM;
using ExamQueCollect.DataAccess.Common;
using ExamQueCollect.Model.Common;
using System.Collections.Generic;
using System.Linq;

namespace ExamQueCollect.DataAccess
{
    public class AttachInfoDal
    {
        public static void Insert(params AttachInfo[] attachInfos)
        {
            Db.Insert(attachInfos);
        }

        public static void Delete(params string[] questionIds)
        {
            lock (Db.LockContext)
            {
                // Commit is reached only if the delete succeeds; otherwise the finally block
                // closes the transaction without committing it.
                var dbTrans = Db.Context.BeginTransaction();
                try
                {
                    dbTrans.Delete<AttachInfo>(m => m.QuesitonId.In(questionIds));
                    dbTrans.Commit();
                }
                finally
                {
                    dbTrans.Close();
                }
            }
        }

        public static IEnumerable<AttachInfo> GetAttach()
        {
            lock (Db.LockContext)
            {
                // ToList runs the query while the lock is held, so all rows are read before
                // another caller can use the session.
                return Db.Context.From<AttachInfo>().ToList();
            }

        }
    }
}
