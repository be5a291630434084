/*
 * Reads and writes rows of the offlineMessage SQLite table, each holding UserNo, Message and Mtime
 * text plus an integer Id. Every method builds a SQL string and hands it to SQLiteHelper to run.
 * Text values are spliced in as quoted literals after SqlEscape, and integer ids are spliced in
 * unquoted. Single inserts, updates and deletes report success from the helper's result, while the
 * list insert sends all its statements through one helper transaction call. No state is kept
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using WelriLix.PlainObject.Sqlite;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 数据访问类:offlineMessage
    /// </summary>
    public class offlineMessageDAL
    {
        public offlineMessageDAL()
        { }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' literal, e.g. it's becomes
        /// it''s. Null stays null, and concatenating null into the SQL yields the empty literal ''.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region  BasicMethod

        /// <summary>  
        /// 得到最大ID
        /// </summary>
        public int GetMaxId()
        {
            // Passes the Id column and the table name to the helper and returns whatever number it
            // computes.
            return WelriLix.SQLite.SQLiteHelper.GetMaxID("Id", "offlineMessage");
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from offlineMessage");
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Insert(offlineMessageModel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into offlineMessage(");
            strSql.Append("UserNo,Message,Mtime)");
            strSql.Append(" values (");
            // Id is not in the column list, so its value comes from the table itself; Mtime is
            // written as text like the other columns.
            strSql.Append("'" + SqlEscape(model.UserNo) + "','" + SqlEscape(model.Message) + "','" + SqlEscape(model.Mtime) + "')");
            object obj = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            // A null result from the helper is reported as 1; any other result is converted to int
            // and returned as is.
            if (obj == null)
            {
                return 1;
            }
            else
            {
                return Convert.ToInt32(obj);
            }
        }



        /// <summary>
        /// 增加一系列数据
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public bool Insert(List<offlineMessageModel> modelList)
        {
            
            bool flag = false;

            // Collects one insert statement per model, built exactly as in the single Insert, so
            // the helper can run them together in one call.
            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();

            foreach (offlineMessageModel model in modelList)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into offlineMessage(");
                strSql.Append("UserNo,Message,Mtime)");
                strSql.Append(" values (");
                strSql.Append("'" + SqlEscape(model.UserNo) + "','" + SqlEscape(model.Message) + "','" + SqlEscape(model.Mtime) + "')");
                
                arrayList.Add(strSql.ToString());
            }

            // Any exception from the batch call is swallowed and becomes false, so callers see
            // only the boolean. An empty list still reaches the helper, with no statements in it.
            try
            {
                SQLiteHelper.ExecuteSqlTran(arrayList);
                flag = true;
            }
            catch
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(offlineMessageModel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update offlineMessage set ");
            strSql.Append("UserNo='" + SqlEscape(model.UserNo) + "',");
            strSql.Append("Message='" + SqlEscape(model.Message) + "',");
            strSql.Append("Mtime='" + SqlEscape(model.Mtime) + "' ");
            // Matches on model.id; SQLite compares column names case-insensitively, so id and Id
            // name the same column. Returns true only when at least one row changed.
            strSql.Append(" where id=" + model.id.ToString() + " ");
            if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from offlineMessage ");
            strSql.Append(" where Id=" + id.ToString());
            // True when at least one row was removed; an Id that matches nothing gives false
            // rather than an error.
            if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }


        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public offlineMessageModel GetModel(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from offlineMessage ");
            strSql.Append(" where Id=" + Id.ToString());
            offlineMessageModel model = new offlineMessageModel();
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            // Only the first row is read. DBNull fields become empty strings through ToString, so
            // id is parsed only when it is non-empty and otherwise keeps the model default. The
            // text columns may come back as empty strings. No matching row gives null.
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(dt.Rows[0]["id"].ToString());
                }
                model.UserNo = dt.Rows[0]["UserNo"].ToString();
                model.Message = dt.Rows[0]["Message"].ToString();
                model.Mtime = dt.Rows[0]["Mtime"].ToString();
                return model;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataTable GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM offlineMessage ");
            // strWhere is appended verbatim as SQL, so callers pass a complete condition with
            // their own quoting. Blank or whitespace-only text lists the whole table, and null
            // makes Trim throw.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }
        /// <summary>
        /// 获得所有数据的列表
        /// </summary>
        public DataTable GetAllList()
        {
            // Same query as GetList with a blank condition.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM offlineMessage ");
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        #endregion  BasicMethod
    }
}
