using System.Data;

namespace Reloader.DAL
{
    /// <summary>
    /// Lookup by the local integer ID, not by a server ID.
    /// </summary>
    public interface ISelectById
    {
        /// <summary>
        /// 根据本地ID查询
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        DataTable SelectByLocalId(int id);
    }
}
