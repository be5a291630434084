/*
 * Stores settings as name/value rows in the usersetting SQLite table and migrates that table's
 * schema. Settings are looked up by ParameterName alone. Insert checks Exists and either updates
 * every row with that name or adds a new one, and the name-based Update and GetModel key on the
 * name the same way. GetGroupMaxUser and GetDisgroupMaxUser read two numeric limits for the user
 * registered in MyXmppObject, writing their filter into the shared strWhere field first. All SQL
 * is built as strings, with SqlEscape on text values, and run through SQLiteHelper.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using WelriLix.PlainObject.Sqlite;
using WelriLix.SQLite;
using WelriLix.DataAccess.XMPP;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 数据访问类:usersetting
    /// </summary>
    public class usersettingDAL
    {
        public usersettingDAL()
        { }

        /// <summary>
        /// Filter text shared by the two max-user getters; each call overwrites it before use, so
        /// it carries nothing between calls. GetList's parameter of the same name hides this field.
        /// </summary>
        private string strWhere = "";

        /// <summary>
        /// Doubles single quotes so text fits in a quoted literal, e.g. a'b becomes a''b. Null
        /// passes through and becomes an empty literal.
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
            return WelriLix.SQLite.SQLiteHelper.GetMaxID("id", "usersetting");
        }

        
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(string paramname)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from usersetting");
            // Lookup is by ParameterName only, not by user, so a setting saved under one UserNo is
            // found for any user.
            strSql.Append(" where ParameterName='" + SqlEscape(paramname) + "'");
            return SQLiteHelper.Exists(strSql.ToString());
        }
        

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Insert(userSettingModel model)
        {
           
            StringBuilder strSql = new StringBuilder();
            // Upsert. When the name already exists, the update branch rewrites UserNo, value and
            // description on every row with that name; otherwise a new row is inserted. The check
            // and the write run as separate statements.
            if (Exists(model.ParameterName))
            {
                strSql.AppendFormat("update usersetting set UserNo='{0}',", SqlEscape(model.UserNo));
                strSql.AppendFormat(" ParameterValue='{0}',", SqlEscape(model.ParameterValue));
                strSql.AppendFormat(" Description='{0}'", SqlEscape(model.Description));
                strSql.AppendFormat(" where ParameterName='{0}'", SqlEscape(model.ParameterName));
            }
            else
            {
                strSql.Append("insert into usersetting(");
                strSql.Append("UserNo,ParameterName,ParameterValue,Description)");
                strSql.Append(" values (");
                strSql.Append("'" + SqlEscape(model.UserNo) + "','" + SqlEscape(model.ParameterName) + "','" + SqlEscape(model.ParameterValue) + "','" + SqlEscape(model.Description) + "')");
            }
           
            // A null helper result is reported as 1; otherwise it is converted to int.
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

        public void UpdateDbVersion(int version)
        {
            // Only version 1 has a migration; any other number does nothing.
            switch (version)
            {
                case 1:

                    // Runs the rebuild as one helper transaction. The old table is renamed aside,
                    // and its three indexes, which stay with the renamed table in SQLite, are
                    // dropped by name. The new table gets an autoincrement id. SELECT * copies
                    // rows by position, so usersettingTemp must have the same five columns in the
                    // order id, UserNo, ParameterName, ParameterValue, Description. The temp table
                    // is then dropped.
                    SQLiteHelper.ExecuteSqlTran(new System.Collections.ArrayList(){   
                        "alter table usersetting rename to usersettingTemp",
                        "drop index idx_usersetting_Id",//drop 索引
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
                        "drop table usersettingTemp"
                    });  
                    break;

                    


            }
        }

        public bool Update(string ParameterName, string ParameterValue)
        {
            // Returns false without writing when no row has this name. ParameterName is set to its
            // own value, so only ParameterValue changes, on every row with that name; Description
            // and UserNo are kept.
            if (Exists(ParameterName))
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("update usersetting set ");
                strSql.Append("ParameterName='" + SqlEscape(ParameterName) + "',");
                strSql.Append("ParameterValue='" + SqlEscape(ParameterValue) + "' ");
                strSql.Append(" where ParameterName='" + SqlEscape(ParameterName) + "' ");
                if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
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

        public bool Update(string userNo)
        {
          
                StringBuilder strSql = new StringBuilder();
                // There is no where clause, so every row in the table gets this UserNo. Returns
                // true when the table had any row to change.
                strSql.Append("update usersetting set ");
                strSql.Append("UserNo='" + SqlEscape(userNo) + "' ");
               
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
        /// 更新一条数据
        /// </summary>
        public bool Update(userSettingModel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update usersetting set ");
            strSql.Append("UserNo='" + SqlEscape(model.UserNo) + "',");
            strSql.Append("ParameterName='" + SqlEscape(model.ParameterName) + "',");
            strSql.Append("ParameterValue='" + SqlEscape(model.ParameterValue) + "', ");
            strSql.Append("Description='" + SqlEscape(model.Description) + "' ");
            // Keyed by id, unlike the name-based overloads, so it can also rename a setting. True
            // only if a row with that id exists and was changed.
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
            strSql.Append("delete from usersetting ");
            strSql.Append(" where Id=" + id.ToString());
            // True when a row with that Id was removed, false when none matched.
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
        public userSettingModel GetModel(string paramname)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from usersetting ");
            strSql.Append(" where ParameterName='" + SqlEscape(paramname) + "'");
            userSettingModel model = new userSettingModel();
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            // Only the first matching row is read; with several rows sharing a name, which one
            // comes first depends on the database's order. Empty id text leaves the model default,
            // and no match gives null.
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(dt.Rows[0]["id"].ToString());
                }
                model.UserNo = dt.Rows[0]["UserNo"].ToString();
                model.ParameterName = dt.Rows[0]["ParameterName"].ToString();
                model.ParameterValue = dt.Rows[0]["ParameterValue"].ToString();
                model.Description = dt.Rows[0]["Description"].ToString();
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
            strSql.Append(" FROM usersetting ");
            // strWhere goes into the SQL unchanged. Blank text returns every row, and null makes
            // Trim throw.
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
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usersetting ");
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        public int GetGroupMaxUser()
        {
            // Filters on the registered user's name and the fixed name group_max_user, storing the
            // filter in the shared field. The filter is never blank, so the where clause is always
            // added.
            strWhere = "UserNo='" + SqlEscape(MyXmppObject.RegisterUser.UserName) + "' and ParameterName='group_max_user'";

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usersetting ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }

            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());

            // No row means 0. Otherwise the first row's ParameterValue is parsed, e.g. '200' gives
            // 200, and text that is not an integer makes int.Parse throw.
            if (dt.Rows.Count == 0) return 0;
            else
                return int.Parse(dt.Rows[0]["ParameterValue"].ToString());
        }

        public int GetDisgroupMaxUser()
        {
            // Same filter as GetGroupMaxUser, but for the setting named disgroup_max_user.
            strWhere = "UserNo='" + SqlEscape(MyXmppObject.RegisterUser.UserName) + "' and ParameterName='disgroup_max_user'";

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usersetting ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }

            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());

             // Same fallback: 0 without a row, otherwise int.Parse of the stored text.
             if (dt.Rows.Count == 0) return 0;
            else
                return int.Parse(dt.Rows[0]["ParameterValue"].ToString());
        }
        #endregion  BasicMethod
    }
}
