/*
 * Manages per-user settings in the SQLite table usersetting, whose rows hold UserNo,
 * ParameterName, ParameterValue and Description with an integer id. Most lookups and writes
 * identify a setting by ParameterName alone, so Insert and the two-argument Update first call
 * Exists and then issue a second statement. Only the model Update and Delete use id.
 * UpdateDbVersion migrates the table layout, and GetGroupMaxUser and GetDisgroupMaxUser read
 * numeric limits for the user currently registered through MyXmppObject. SQL is built as plain
 * strings, with text values escaped by SqlText.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SQLite;
using WelriLix.SQLite;
using WelriLix.PlainObject.Sqlite;
using WelriLix.DataAccess.XMPP;
using System.Collections;
namespace WelriLix.DataAccess.Sqlite
{
	/// <summary>
	/// 数据访问类:usersetting
	/// </summary>
	public class usersettingDAL
	{
		public usersettingDAL()
		{}
		#region  BasicMethod
        /// <summary>
        /// 获取当前usersetting表中的最大id值
        /// </summary>
        /// <returns></returns>
		public int GetMaxId()
		{
            return SQLiteHelper.GetMaxID("id", "usersetting");
		}

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // A single quote is doubled, so it's becomes it''s; null yields an empty '' literal
            // once concatenated into the SQL.
            return value == null ? null : value.Replace("'", "''");
        }

		/// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(string paramname)
		{
            System.Text.StringBuilder strSql = new System.Text.StringBuilder();
            strSql.Append("select count(1) from usersetting");
            // Matches ParameterName across all users, since UserNo is not part of the condition.
            strSql.Append(" where ParameterName='" + SqlText(paramname) + "'");
			return SQLiteHelper.Exists(strSql.ToString());
		}

        /// <summary>
        /// 如果不存在该记录则插入
        /// </summary>
        public int Insert(WelriLix.PlainObject.Sqlite.userSettingModel model)
        {
            StringBuilder strSql = new StringBuilder();

            // This is an upsert keyed only by ParameterName. When the name exists, UserNo,
            // ParameterValue and Description are rewritten on every row with that name; otherwise
            // a new row is added. The existence check and the write run as separate commands.
            if (Exists(model.ParameterName))
            {
                strSql.AppendFormat("update usersetting set UserNo='{0}',", SqlText(model.UserNo));
                strSql.AppendFormat(" ParameterValue='{0}',", SqlText(model.ParameterValue));
                strSql.AppendFormat(" Description='{0}'", SqlText(model.Description));
                strSql.AppendFormat(" where ParameterName='{0}'", SqlText(model.ParameterName));
            }
            else
            {
                strSql.Append("insert into usersetting(");
                strSql.Append("UserNo,ParameterName,ParameterValue,Description)");
                strSql.Append(" values (");
                strSql.Append("'" + SqlText(model.UserNo) + "','" + SqlText(model.ParameterName) + "','" + SqlText(model.ParameterValue) + "','" + SqlText(model.Description) + "')");
            }
            // The result is the affected-row count from ExecuteNonQuery, so an update that touches
            // several rows sharing the name returns more than 1.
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

        #region - 兼容性升级 -

        public void UpdateDbVersion(int version)
        {
            // Only version 1 does any work; any other value returns at once. One ExecuteSqlTran
            // batch runs these steps in order: rename the old table aside, drop its three indexes,
            // create the new table with id as an autoincrement primary key, copy the rows back,
            // and drop the copy. INSERT ... SELECT * copies columns by position, so
            // usersettingTemp must have the same five columns in the same order as the new table.
            if (version == 1)
            {
                //更新usersetting表中id的entity连接报异常
                SQLiteHelper.ExecuteSqlTran(new ArrayList() 
                    {
                        "alter table usersetting rename to usersettingTemp",
                        "drop index idx_usersetting_Id",
                        "drop index idx_usersetting_ParameterValue",
                        "drop index idx_usersetting_UserNo",
                        @"CREATE TABLE usersetting ( 
                                        id             INTEGER      NOT NULL
                                                                    PRIMARY KEY AUTOINCREMENT,
                                        UserNo         CHAR( 50 ),
                                        ParameterName  CHAR( 50 ),
                                        ParameterValue VARCHAR( 500 ),
                                        Description    VARCHAR( 100 ) 
                                    )",
                        "INSERT INTO usersetting SELECT * FROM usersettingTemp",
                        "drop table usersettingTemp",
                    });
            }
        }

        #endregion
        /// <summary>
		/// 更新同名参数值
		/// </summary>
		public bool Update(string ParameterName,string ParameterValue)
		{
            // Returns false without writing when no row has this name. Otherwise every row with
            // the name gets the new value whatever its UserNo, and ParameterName is set to its own
            // value.
            if (Exists(ParameterName))
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update usersetting set ");
                strSql.Append("ParameterName='" + SqlText(ParameterName) + "',");
                strSql.Append("ParameterValue='" + SqlText(ParameterValue) + "' ");
                strSql.Append(" where ParameterName='" + SqlText(ParameterName) + "' ");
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
            else
            {
                return false;
            }
		}

        /// <summary>
        /// 请更新自己的工号
        /// </summary>
        /// <param name="userNo"></param>
        /// <returns></returns>
        public bool Update(string userNo)
        {

            StringBuilder strSql = new StringBuilder();
            // There is no where clause, so every row in usersetting gets this UserNo; true means
            // the table had at least one row.
            strSql.Append("update usersetting set ");
            strSql.Append("UserNo='" + SqlText(userNo) + "' ");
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
		/// 更新一条数据
		/// </summary>
		public bool Update(WelriLix.PlainObject.Sqlite.userSettingModel model)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("update usersetting set ");
            strSql.Append("UserNo='" + SqlText(model.UserNo) + "',");
            strSql.Append("ParameterName='" + SqlText(model.ParameterName) + "',");
			strSql.Append("ParameterValue='"+SqlText(model.ParameterValue)+"', ");
			strSql.Append("Description='"+SqlText(model.Description)+"' ");
			// Unlike the name-based overloads, this one selects the row by id, so it can also
			// change ParameterName.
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

        public bool Delete(int id)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from usersetting ");
            strSql.Append(" where Id=" + id.ToString());
            // false when no row has that id.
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
		/// 得到一个对象实体
		/// </summary>
		public WelriLix.PlainObject.Sqlite.userSettingModel GetModel(string paramname)
		{
			
			StringBuilder strSql=new StringBuilder();
            strSql.Append("select * from usersetting ");
            strSql.Append(" where ParameterName='" + SqlText(paramname) + "'");
            WelriLix.PlainObject.Sqlite.userSettingModel model = new WelriLix.PlainObject.Sqlite.userSettingModel();
            DataTable ds = SQLiteHelper.GetDataTable(strSql.ToString());
			// When several rows share the name, only the first one returned is read, and null
			// comes back when none match. DBNull columns become empty strings through ToString,
			// and id is parsed only when its text is non-empty.
			if(ds.Rows.Count>0)
			{
                if (ds.Rows[0]["id"].ToString() != "")
				{
                    model.id = int.Parse(ds.Rows[0]["id"].ToString());
				}
                model.UserNo = ds.Rows[0]["UserNo"].ToString();
                model.ParameterName = ds.Rows[0]["ParameterName"].ToString();
                model.ParameterValue = ds.Rows[0]["ParameterValue"].ToString();
                model.Description = ds.Rows[0]["Description"].ToString();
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
			strSql.Append(" FROM usersetting ");
			// strWhere here is the parameter, which hides the field of the same name. It is
			// appended unescaped; whitespace means no filter, and null throws at Trim.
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
            strSql.Append(" FROM usersetting ");
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// Holds the filter built by GetGroupMaxUser or GetDisgroupMaxUser. Each of them overwrites
        /// it before use, so no value carries over between calls.
        /// </summary>
        private string strWhere="";
        /// <summary>
        /// 获取群转发最大人数设置值
        /// </summary>
        /// <returns></returns>
        public int GetGroupMaxUser()
        {
            // The filter pairs the current registered user's name with the fixed parameter name
            // group_max_user, so settings saved under another UserNo are not found.
            strWhere = "UserNo='" + SqlText(MyXmppObject.RegisterUser.UserName) + "' and ParameterName='group_max_user'";
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usersetting ");
            // strWhere was just assigned a non-empty filter, so the where clause is always
            // appended here.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            // The first matching row's ParameterValue is parsed as an int, so "200" gives 200. No
            // matching row gives 0, and a non-numeric or empty value makes int.Parse throw
            // FormatException.
            if (dt.Rows.Count != 0)
            { 
               return int.Parse(dt.Rows[0]["ParameterValue"].ToString());
            }
            return 0;
        }

        /// <summary>
        /// 获取讨论组转发最大人数设置值
        /// </summary>
        /// <returns></returns>
        public int GetDisgroupMaxUser()
        {
            // Same lookup as GetGroupMaxUser, but with parameter name disgroup_max_user and the
            // same default of 0 and the same parsing rules.
            strWhere = "UserNo='" + SqlText(MyXmppObject.RegisterUser.UserName) + "' and ParameterName='disgroup_max_user'";
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usersetting ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count != 0)
            {
                return int.Parse(dt.Rows[0]["ParameterValue"].ToString());
            }
            return 0;
        }

        #endregion  BasicMethod
	}
}
