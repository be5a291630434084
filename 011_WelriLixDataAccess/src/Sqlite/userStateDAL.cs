/*
 * Keeps name and value pairs in the appstatus SQLite table. It builds SQL text for SQLiteHelper,
 * with every name and value passed through SqlText. Rename and delete only touch rows whose
 * IsDefault is 0, so default entries are left as they are. Both report success only when the
 * helper reports more than zero rows.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SQLite;
using WelriLix.SQLite;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 数据访问类:userStateDAL
    /// </summary>
    public class userStateDAL
    {
        /// <summary>
        /// Every statement takes its table name from this field, so changing it changes which table
        /// all methods use.
        /// </summary>
        private string TABLENAME = "appstatus";//表名

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region  BasicMethod
        /// <summary>
        /// 得到最大ID
        /// </summary>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("id", TABLENAME);
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from " + TABLENAME);
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }


        /// <summary>
        /// 增加一条数据
        /// 是否成功, 0:失败，1:成功
        /// </summary>
        public int Insert(string name, string value)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into " + TABLENAME);
            strSql.Append(" (Name,Value)");
            strSql.Append(" values (");
            // Name and Value are both written as quoted text. No check for an existing Name is
            // made, so repeated calls add repeated rows.
            strSql.Append("'" + SqlText(name) + "','" + SqlText(value) + "')");
            object obj = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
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
        /// 更新一条数据
        /// </summary>
        public bool Update(string oldname, string newname)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("update " + TABLENAME + "");
            strSql.Append(" set Name='" + SqlText(newname) + "'");
            // A row whose IsDefault is not 0 is never renamed. False therefore covers both a
            // missing name and a default row.
            strSql.Append(" where Name='" + SqlText(oldname) + "' and IsDefault=0");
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
        public bool Delete(string sname)
        {


            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from " + TABLENAME + " ");
            // As with Update, false covers both a name that is not present and a default row.
            strSql.Append(" where Name='" + SqlText(sname) + "' and IsDefault=0");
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
        /// 查询所有数据
        /// </summary>
        public DataTable GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            // Returns every row, default entries included.
            strSql.Append("select * FROM " + TABLENAME);
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }
        #endregion  BasicMethod

    }
}
