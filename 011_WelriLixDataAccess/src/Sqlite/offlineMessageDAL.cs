/*
 * Stores and reads offline messages in the SQLite table offlineMessage, with one row per message
 * holding UserNo, Message and Mtime text columns and an integer Id. Each method builds a complete
 * SQL string in a StringBuilder and hands it to SQLiteHelper, so no command parameters are used.
 * Text values go through SqlText before being placed between single quotes, while integer ids are
 * appended directly. The class keeps no state, so its methods can be called in any order.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SQLite;
using WelriLix.SQLite;
using WelriLix.PlainObject.Sqlite;
using System.Collections.Generic;
using System.Collections;
namespace WelriLix.DataAccess.Sqlite
{
	/// <summary>
	/// 数据访问类:offlineMessage
	/// </summary>
	public class offlineMessageDAL
	{
		public offlineMessageDAL()
		{}
	
        /// <summary>
        /// 获取当前offlineMessage表中的最大id值
        /// </summary>
        /// <returns></returns>
		public int GetMaxId()
		{
            return SQLiteHelper.GetMaxID("Id", "offlineMessage");
		}

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubling each single quote lets the value sit inside a '...' literal, so O'Neil
            // becomes O''Neil. A null comes back as null, and when concatenated into the SQL it
            // yields the empty literal '' rather than NULL.
            return value == null ? null : value.Replace("'", "''");
        }

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int Id)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from offlineMessage");
			// Id is an int, so its text needs no quoting or escaping.
			strSql.Append(" where Id="+Id.ToString());
			return SQLiteHelper.Exists(strSql.ToString());
		}


		/// <summary>
		/// 增加一条数据
		/// </summary>
		public int Insert(WelriLix.PlainObject.Sqlite.offlineMessageModel model)
		{
			StringBuilder strSql1=new StringBuilder();
			strSql1.Append("insert into offlineMessage(");
            strSql1.Append("UserNo,Message,Mtime)");
			strSql1.Append(" values (");
            // Id is left out so that SQLite assigns it, and all three values are stored as quoted
            // text, including Mtime.
            strSql1.Append("'" + SqlText(model.UserNo) + "','" + SqlText(model.Message) + "','" + SqlText(model.Mtime) + "')");
            // ExecuteNonQuery yields an int, so obj holds the affected-row count (1 for this
            // single-row insert). That count is returned, not the new Id.
            object obj = SQLiteHelper.ExecuteNonQuery(strSql1.ToString());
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
        /// Builds one insert statement per model in list order and runs them together through
        /// ExecuteSqlTran. It returns true if that call completes, and false if it throws; the
        /// exception itself is swallowed.
        /// </summary>
        public bool Insert(List<WelriLix.PlainObject.Sqlite.offlineMessageModel> modelList)
        {
            bool flag = false;
            ArrayList list = new ArrayList();
            foreach (WelriLix.PlainObject.Sqlite.offlineMessageModel model in modelList)
            {
                StringBuilder builder = new System.Text.StringBuilder();
                builder.Append("insert into offlineMessage(");
                builder.Append("UserNo,Message,Mtime)");
                builder.Append(" values (");
                builder.Append("'" + SqlText(model.UserNo) + "','" + SqlText(model.Message) + "','" + SqlText(model.Mtime) + "')");
                list.Add(builder.ToString());
            }
            try
            {
                SQLiteHelper.ExecuteSqlTran(list);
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
		public bool Update(WelriLix.PlainObject.Sqlite.offlineMessageModel model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update offlineMessage set ");
            strSql.Append("UserNo='" + SqlText(model.UserNo) + "',");
            strSql.Append("Message='" + SqlText(model.Message) + "',");
            strSql.Append("Mtime='" + SqlText(model.Mtime) + "' ");
			// The row is matched on model.id; true means at least one row changed, and false means
			// no row had that id.
			strSql.Append(" where id="+model.id.ToString()+" ");
            int rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
			if (rows > 0)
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
			
			StringBuilder strSql=new StringBuilder();
            strSql.Append("delete from offlineMessage ");
			strSql.Append(" where Id="+id.ToString() );
			// false when no row with that Id existed.
			int rows=SQLiteHelper.ExecuteNonQuery(strSql.ToString());
			if (rows > 0)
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
		public WelriLix.PlainObject.Sqlite.offlineMessageModel GetModel(int Id)
		{
			
			StringBuilder strSql=new StringBuilder();
            strSql.Append("select * from offlineMessage ");
			strSql.Append(" where Id="+Id.ToString() );
            WelriLix.PlainObject.Sqlite.offlineMessageModel model = new WelriLix.PlainObject.Sqlite.offlineMessageModel();
            DataTable ds = SQLiteHelper.GetDataTable(strSql.ToString());
			// Only the first row is read; with no match the method returns null rather than the
			// empty model built above.
			if(ds.Rows.Count>0)
			{
                // id is parsed only when its text is non-empty; the string columns use ToString,
                // so a DBNull value becomes an empty string.
                if (ds.Rows[0]["id"].ToString() != "")
				{
                    model.id = int.Parse(ds.Rows[0]["id"].ToString());
				}
                model.UserNo = ds.Rows[0]["UserNo"].ToString();
                model.Message = ds.Rows[0]["Message"].ToString();
                model.Mtime = ds.Rows[0]["Mtime"].ToString();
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
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select * ");
			strSql.Append(" FROM offlineMessage ");
			// strWhere is inserted verbatim after "where", without SqlText, so callers must pass
			// valid, already escaped SQL. An empty or whitespace filter returns every row, and a
			// null filter throws NullReferenceException at Trim.
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return SQLiteHelper.GetDataTable(strSql.ToString());
		}

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataTable GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM offlineMessage ");
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }
	}
}
