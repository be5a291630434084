/*
 * Manages named status entries in the appstatus table through SQLiteHelper, each with Name and
 * Value text and an integer id. Renames and deletes are keyed by Name and limited to rows whose
 * IsDefault is 0, so rows flagged as defaults are left untouched. Inserts supply only Name and
 * Value, and every call builds and runs its own SQL string.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using WelriLix.PlainObject.Sqlite;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 数据访问类:userState
    /// </summary>
    public class userStateDAL
    {
        public userStateDAL()
        { }
        /// <summary>
        /// Table name spliced into every statement here; the rows this class handles live in
        /// appstatus.
        /// </summary>
        private string TABLENAME = "appstatus";

        /// <summary>
        /// Doubles single quotes so text fits inside a quoted SQL literal, as in the other
        /// data-access classes. Null passes through and ends up as an empty literal.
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
            return SQLiteHelper.GetMaxID("id", TABLENAME);
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from "+TABLENAME);
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }

        /// <summary>
        /// 增加状态
        /// </summary>
        public int Insert(string name,string value)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into "+TABLENAME);
            strSql.Append(" (Name,Value)");
            strSql.Append(" values (");
            // IsDefault is not set here, so new rows get whatever the table defines for that
            // column.
            strSql.Append("'"+SqlEscape(name)+"','"+ SqlEscape(value) + "')");
            object obj = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            // A null helper result maps to 1; anything else is converted to int.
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
        /// 修改状态
        /// </summary>
        public bool Update(string oldname,string newname)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update "+TABLENAME);
            strSql.Append(" set Name='"+SqlEscape(newname)+"'");
            // The IsDefault=0 guard means renaming a default status, or a name that doesn't exist,
            // changes no row and returns false. Every non-default row named oldname is renamed.
            strSql.Append(" where Name='" + SqlEscape(oldname) + "' and IsDefault=0");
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
        /// 删除状态
        /// </summary>
        public bool Delete(string sname)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from "+TABLENAME+" ");
            // Same guard as Update: default statuses are never deleted here, and false means no
            // non-default row had that name.
            strSql.Append(" where Name='" + SqlEscape(sname) + "' and IsDefault=0");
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
        /// 获得所有的状态
        /// </summary>
        public DataTable GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * FROM "+TABLENAME);
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }
        #endregion  BasicMethod
    }
}
