/*
 * Reads and writes name/value settings in the SystemParam table under the shared lock.
 */
using ExamQueCollect.DataAccess.Common;
using ExamQueCollect.Model.Common;
using System.Linq;

namespace ExamQueCollect.DataAccess
{
    public class SystemParamDal
    {
        public static string GetParamValue(string paramName)
        {
            lock (Db.LockContext)
            {
                var systemParam = Db.Context.From<SystemParam>().Where(m => m.ParameterName == paramName).ToFirst();
                // A missing parameter comes back as an empty string, not null.
                return systemParam == null ? string.Empty : systemParam.ParameterValue;
            }
        }

        public static void UpdateParamValue(string paramName, string paramValue)
        {
            lock (Db.LockContext)
            {
                var eff = Db.Context.Update<SystemParam>(SystemParam._.ParameterValue, paramValue, SystemParam._.ParameterName == paramName);
                // No row was updated, so the name is new and a row is inserted. Holding the lock
                // over both steps keeps two callers in this process from inserting the same name
                // twice.
                if (eff == 0)
                {
                    SystemParam systemParam = new SystemParam()
                    {
                        ParameterName = paramName,
                        ParameterValue = paramValue
                    };
                    Db.Context.Insert(systemParam);
                }
            }
        }
    }
}
