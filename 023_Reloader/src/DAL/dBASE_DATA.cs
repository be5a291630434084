/*
 * Reads the base-data lookup tables (contexts, education levels, intended user roles,
 * interactivity levels and types, languages, difficulties and learning resource types) through
 * AccessDBUtil, and resolves a name to its id through TypeDbHelper. Each _SelectAll method runs a
 * fixed select with no filter and returns the first table of the result, or null when the DataSet
 * holds no table. Learning resource types can also be replaced. LearningResourceType_deleteAll
 * resets TypeDbHelper's state for that table and empties it. LearningResourceType_Insert then
 * builds one parameterised insert per item lazily and passes the sequence to
 * AccessDBUtil.ExecuteTrans.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using Reloader.Common;
using Reloader.JsonModel;

namespace Reloader.DAL
{
    /// <summary>
    /// 保存原始数据的数据库访问类
    /// </summary>
    public class dBASE_DATA
    {
        #region Context
        /// <summary>
        /// 选择所有基础数据-上下文
        /// </summary>
        /// <returns></returns>
        public DataTable Context_SelectAll()
        {
            // Reads every row and column of the context table, so the result grows with the table.
            const string sql = "select * from M_Context";
            DataSet myds = AccessDBUtil.ExecuteQuery(sql);
            DataTable dt = null;
            // A DataSet with no tables leaves dt null, so callers of this and every other
            // _SelectAll method must check for null before reading rows.
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }
            return dt;
        }
        public string Context_SelectIDByName(string searchKey)
        {
            // The table name is a literal that must match the table read in Context_SelectAll; the
            // id string comes back from TypeDbHelper.GetTypeId unchanged.
            var dic = TypeDbHelper.GetTypeId("M_Context", searchKey);
            return dic;
        }
        #endregion

        #region EducationLevel
        /// <summary>
        /// 选择所有基础数据-教育层级
        /// </summary>
        /// <returns></returns>
        public DataTable EducationLevel_SelectAll()
        {
            const string sql = "select * from M_EducationLevel";
            DataSet myds = AccessDBUtil.ExecuteQuery(sql);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }
            return dt;
        }
        #endregion

        #region UserRole
        /// <summary>
        /// 选择所有基础数据-预期使用者角色
        /// </summary>
        /// <returns></returns>
        public DataTable UserRole_SelectAll()
        {
            // User roles live in M_IntendedEndUserRole, and UserRole_SelectIDByName looks up the
            // same table.
            const string sql = "select * from M_IntendedEndUserRole";
            DataSet myds = AccessDBUtil.ExecuteQuery(sql);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }
            return dt;
        }
        public string UserRole_SelectIDByName(string searchKey)
        {
            var dic = TypeDbHelper.GetTypeId("M_IntendedEndUserRole", searchKey);
            return dic;
        }
        #endregion

        #region InteractivityLevel
        /// <summary>
        /// 选择所有基础数据-交互层级
        /// </summary>
        /// <returns></returns>
        public DataTable InteractivityLevel_SelectAll()
        {
            const string sql = "select * from M_InteractivityLevel";
            DataSet myds = AccessDBUtil.ExecuteQuery(sql);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }
            return dt;
        }
        public string InteractivityLevel_SelectIDByName(string searchKey)
        {
            // Same lookup as the other _SelectIDByName methods, differing only in the table name
            // passed.
            var dic = TypeDbHelper.GetTypeId("M_InteractivityLevel", searchKey);
            return dic;
        }
        #endregion

        #region InteractivityType
        /// <summary>
        /// 选择所有基础数据-交互类型
        /// </summary>
        /// <returns></returns>
        public DataTable InteractivityType_SelectAll()
        {
            const string sql = "select * from M_InteractivityType";
            DataSet myds = AccessDBUtil.ExecuteQuery(sql);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }
            return dt;
        }
        public string InteractivityType_SelectIDByName(string searchKey)
        {
            var dic = TypeDbHelper.GetTypeId("M_InteractivityType", searchKey);
            return dic;
        }
        #endregion

        #region Language
        /// <summary>
        /// 选择所有基础数据-语言
        /// </summary>
        /// <returns></returns>
        public DataTable Language_SelectAll()
        {
            const string sql = "select * from M_Language";
            DataSet myds = AccessDBUtil.ExecuteQuery(sql);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }
            return dt;
        }
        public string Language_SelectIDByName(string searchKey)
        {
            var dic = TypeDbHelper.GetTypeId("M_Language", searchKey);
            return dic;
        }
        #endregion

        #region Difficulty
        /// <summary>
        /// 选择所有基础数据-难度
        /// </summary>
        /// <returns></returns>
        public DataTable Difficulty_SelectAll()
        {
            const string sql = "select * from M_Difficulty";
            DataSet myds = AccessDBUtil.ExecuteQuery(sql);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }
            return dt;
        }

        public string Difficulty_SelectIDByName(string searchKey)
        {
            // Passes the difficulty table name, so the search key is matched against difficulty
            // rows only.
            var dic = TypeDbHelper.GetTypeId("M_Difficulty", searchKey);
            return dic;
        }
        #endregion

        #region LearningResourceType

        /// <summary>
        /// 选择所有基础数据-模块类型
        /// </summary>
        /// <returns></returns>
        public DataTable LearningResourceType_SelectAll()
        {
            // This table is the only one here that the class also deletes from and inserts into.
            const string sql = "select * from M_LearningResourceType";
            DataSet myds = AccessDBUtil.ExecuteQuery(sql);
            DataTable dt = null;
            if (myds.Tables.Count > 0)
            {
                dt = myds.Tables[0];
            }
            return dt;
        }

        public string LearningResourceType_SelectIDByName(string searchKey)
        {
            var dic = TypeDbHelper.GetTypeId("M_LearningResourceType", searchKey);
            return dic;
        }

        public int LearningResourceType_deleteAll()
        {
            // Because this call comes first, the helper's state is already cleared even if the
            // delete below then fails.
            TypeDbHelper.ClearType("M_LearningResourceType");    //清理资源类型静态变量
            const string sql = "delete from M_LearningResourceType";
            // Deletes every row with no filter, and returns whatever count ExecuteNonQuery
            // reports.
            return AccessDBUtil.ExecuteNonQuery(sql);
        }

        private KeyValuePair<string, OleDbParameter[]> LearningResourceType_Insert(ResourceType mResourceType)
        {
            // OleDb binds ? placeholders by position, not by name, so the parameter array must
            // list TypeID before TypeName; the @ names serve only as labels.
            var sql = "insert into M_LearningResourceType(TypeID,TypeName)" +
                      "values(?,?);";
            var parameters = new[]
                {
                    new OleDbParameter("@TypeID", OleDbType.VarChar) {Value = mResourceType.id},
                    new OleDbParameter("@TypeName", OleDbType.VarChar) {Value = mResourceType.resTypeName}
                };
            // The SQL and its parameters are returned as a pair instead of being run, so the
            // caller decides when to execute them.
            return new KeyValuePair<string, OleDbParameter[]>(sql, parameters);
        }

        /// <summary>
        /// 插入资源类型列表
        /// </summary>
        /// <param name="resourceTypes"></param>
        private IEnumerable<KeyValuePair<string, OleDbParameter[]>> GetLearningResourceType_Insert(IEnumerable<ResourceType> resourceTypes)
        {
            // Because of yield, no pair is built until ExecuteTrans enumerates the sequence; an
            // empty list yields nothing, and a null list throws only at that point.
            foreach (ResourceType mResourceType in resourceTypes)
            {
                yield return LearningResourceType_Insert(mResourceType);
            }
        }

        /// <summary>
        /// 批量插入资源类型列表
        /// </summary>
        /// <remarks>
        /// 使用Enumerable延迟执行, 区分T-SQL格式封装
        /// </remarks>
        /// <param name="resourceTypes"></param>
        public void LearningResourceType_Insert(IEnumerable<ResourceType> resourceTypes)
        {
            // The sequence is lazy, so resourceTypes is walked inside ExecuteTrans, and a null
            // list or null item raises its exception there rather than on entry to this method.
            AccessDBUtil.ExecuteTrans(GetLearningResourceType_Insert(resourceTypes));
        }
        #endregion
    }
}
