/*
 * Reads and writes rows of the SQLite userInfo table by building SQL text and handing it to
 * SQLiteHelper for execution. Every string value goes through SqlText before being spliced between
 * quotes, and numeric fields are appended as their ToString output. The list-based writers collect
 * one statement per user into an ArrayList and pass the batch to SQLiteHelper.ExecuteSqlTran,
 * turning any exception into a false result. Reads return either a userInfoModel built from the
 * first matching row or a List of User built by UserDataSetToList. UpdateDbVersion rebuilds the
 * table layout in place, and Update(List) combines Update2 and Insert into an update-or-insert per
 * user.
 */
using System;
using System.Data;
using System.Text;
using System.Data.SQLite;
using WelriLix.SQLite;
using WelriLix.PlainObject.Sqlite;
using System.Collections;
using WelriLix.Common.Receive;
using System.Collections.Generic;
namespace WelriLix.DataAccess.Sqlite
{
	/// <summary>
	/// 数据访问类:userInfo
	/// </summary>
	public class userInfoDAL
	{
		/// <summary>
		/// The class holds no instance state, so any instance can be created freely and reused; all
		/// database access goes through the static SQLiteHelper.
		/// </summary>
		public userInfoDAL()
		{}
        #region 系统综合设置

        /// <summary>
        /// Creates a fresh usersettingDAL for each call and forwards the name and value to its
        /// two-argument Update without checking the result.
        /// </summary>
        private void InitalSysSettingTableInfo(string pname, string value)
        {
            usersettingDAL dao = new usersettingDAL();
            dao.Update(pname, value);
        }
        /// <summary>
        /// 请更新自己的工号
        /// </summary>
        /// <param name="userNo"></param>
        public static bool UpdaterSysSettingUserNo(string userNo)
        {
            // The user number is trimmed before it is handed on, so " 1001 " and "1001" reach the
            // settings layer identically; a null userNo throws here before any database call.
            usersettingDAL dao = new usersettingDAL();
            return dao.Update(userNo.Trim());
        }
        #endregion

        #region - 基本方法 -
        /// <summary>
        /// Evaluated once when the type is first used; Trim removes surrounding whitespace from the
        /// application base directory path.
        /// </summary>
        public static string AppDirectory = System.AppDomain.CurrentDomain.BaseDirectory.Trim();
        /// <summary>
        /// 获取当前userinfo表中的最大id值
        /// </summary>
        /// <returns></returns>
		public int GetMaxId()
		{
            // Asks the helper for the largest value of the Id column in userInfo; this class does
            // not use the result itself.
            return SQLiteHelper.GetMaxID("Id", "userInfo");
		}

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles every single quote so the value can sit inside a quoted SQL literal, e.g.
            // O'Brien becomes O''Brien. A null input stays null, and when concatenated as "'" +
            // null + "'" it produces '', so null fields are stored as empty strings.
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 更新移除标识
        /// </summary>
        /// <param name="lstUser"></param>
        /// <returns></returns>
        public bool UpdateRemoveTag(List<User> lstUser)
        {
            // A null or empty list counts as success without touching the database.
            if (lstUser == null || lstUser.Count == 0)
            {
                return true;
            }
            // Template with {0} for the numeric removeTag and {1} for the quoted user number;
            // every row whose userNo matches is updated, so duplicate user numbers all receive the
            // same tag.
            string cmdText = "update userInfo set removeTag={0} where userNo='{1}'";
            bool flag = false;
            ArrayList list = new ArrayList();
            foreach (User user in lstUser)
            {
                //移除人员=4
                string str = string.Format(cmdText, user.RemoveTag, SqlText(user.UserNo));
                list.Add(str);
            }
            try
            {
                // All statements go to ExecuteSqlTran together; if it throws, the catch below
                // reports false instead of propagating the exception.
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
        /// 更新移除标识
        /// </summary>
        /// <param name="userNo"></param>
        /// <param name="removeTag"></param>
        public void UpdateRemoveTag(string userNo, int removeTag)
        {
            // Unlike the list overload, this call returns nothing and lets any exception from the
            // helper reach the caller; a userNo with no matching row simply changes nothing.
            SQLiteHelper.ExecuteNonQuery(string.Format("update userInfo set removeTag={0} where userNo='{1}'", removeTag, SqlText(userNo)));
        }

        #region - 兼容性升级 -

        public void UpdateDbVersion(int version)
        {
            // Only version 1 triggers a change; any other number does nothing. The table is
            // renamed to UserTemp, its old indexes are dropped by name (in SQLite they follow the
            // renamed table), a new userInfo is created, rows are copied with their explicit id
            // values so existing keys survive, and UserTemp is dropped. The order matters: the new
            // table cannot be created while the old one still holds the name.
            if (version == 1)
            {
                //更新userInfo表为接近generic.entity.user的结构（用经典的改双换法修改：userInfo=>UserTemp=>userInfo）
                SQLiteHelper.ExecuteSqlTran(new ArrayList() 
                    {
                        "alter table userInfo rename to UserTemp",
                        "drop index idx_userInfo_Id",
                        "drop index idx_userInfo_removeTag",
                        "drop index idx_userInfo_userNo",
                        "drop index idx_userInfo_userType",
                        @"CREATE TABLE userInfo ( 
                            id         INTEGER     NOT NULL
                                                   PRIMARY KEY AUTOINCREMENT,
                            ordId      INTEGER,
                            userNo     CHAR( 50 ),
                            userName   CHAR( 100 ),
                            password   CHAR( 100 ),
                            gender     CHAR( 5 ),
                            dayOfBirth CHAR( 20 ),
                            telephone  CHAR( 20 ),
                            email      CHAR( 50 ),
                            post       CHAR( 20 ),
                            joinTime   CHAR( 20 ),
                            headUrl    CHAR( 20 ),
                            sigature   CHAR( 20 ),
                            userType   INTEGER,
                            createTime INTEGER,
                            modifyTime INTEGER,
                            removeTag  INTEGER 
                        )",
                        "insert into userInfo(id,ordId,userNo,userName,password,gender,dayOfBirth,telephone,email,post,joinTime,headUrl,sigature,userType,createTime,modifyTime,removeTag) select id,ordId,userNo,userName,password,gender,dayOfBirth,telephone,email,post,joinTime,headUrl,sigature,userType,createTime,modifyTime,removeTag from UserTemp",
                        "drop table UserTemp"
                    });
            }
        }

        #endregion
        /// <summary>
		/// 是否存在该记录
		/// </summary>
		public bool Exists(int Id)
		{
			// Counts rows whose Id equals the argument and lets SQLiteHelper.Exists decide true or
			// false from that count.
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select count(1) from userInfo");
			// Id is an int, so its ToString output is purely numeric and needs no quoting or
			// escaping.
			strSql.Append(" where Id="+Id.ToString());
			return SQLiteHelper.Exists(strSql.ToString());
		}


        #region GenericEntity.BUSS.User
        /// <summary>
        /// Inserts one user; the id column is omitted, so SQLite assigns it through AUTOINCREMENT.
        /// </summary>
        public int Insert(WelriLix.Common.Receive.User model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into userInfo(");
            strSql.Append("userNo,ordId,userName,password,gender,dayOfBirth,telephone,email,post,joinTime,headUrl,sigature,userType,createTime,modifyTime,removeTag)");
            strSql.Append(" values (");
            // Strings are escaped and quoted, ordId is inserted unquoted, and userType,
            // createTime, modifyTime and removeTag are written as quoted text; SQLite's INTEGER
            // column affinity converts a quoted '3' back to the integer 3 when storing it.
            strSql.Append("'" + SqlText(model.UserNo) + "'," + model.OrdId.ToString() + ",'" + SqlText(model.UserName) + "','" + SqlText(model.Password) + "','" + SqlText(model.Gender) + "','" + SqlText(model.DayOfBirth) + "','" + SqlText(model.Telephone) + "','" + SqlText(model.Email) + "','" + SqlText(model.Post) + "','" + SqlText(model.JoinTime) + "','" + SqlText(model.HeadUrl) + "','" + SqlText(model.Sigature) + "','" + model.UserType.ToString() + "','" + model.CreateTime.ToString() + "','" + model.ModifyTime.ToString() + "','" + model.RemoveTag.ToString() + "')");
            object obj = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            // The helper's return value is passed back as the method result; if it ever came back
            // null the method would report 1.
            if (obj == null)
            {
                return 1;
            }
            else
            {
                return Convert.ToInt32(obj);
            }
        }

        public bool Insert(List<WelriLix.Common.Receive.User> userList)
        {
            // An empty or null list is treated as success, matching UpdateRemoveTag and
            // UpdateOnly.
            if (userList == null || userList.Count == 0)
            {
                return true;
            }
            bool flag = false;
            // Each user becomes one complete insert statement in this list, built the same way as
            // in the single-row Insert.
            ArrayList list = new System.Collections.ArrayList();
            foreach (WelriLix.Common.Receive.User model in userList)
            {
                StringBuilder builder = new System.Text.StringBuilder();
                builder.Append("insert into userInfo(");
                builder.Append("userNo,ordId,userName,password,gender,dayOfBirth,telephone,email,post,joinTime,headUrl,sigature,userType,createTime,modifyTime,removeTag)");
                builder.Append(" values (");
                builder.Append("'" + SqlText(model.UserNo) + "'," + model.OrdId.ToString() + ",'" + SqlText(model.UserName) + "','" + SqlText(model.Password) + "','" + SqlText(model.Gender) + "','" + SqlText(model.DayOfBirth) + "','" + SqlText(model.Telephone) + "','" + SqlText(model.Email) + "','" + SqlText(model.Post) + "','" + SqlText(model.JoinTime) + "','" + SqlText(model.HeadUrl) + "','" + SqlText(model.Sigature) + "','" + model.UserType.ToString() + "','" + model.CreateTime.ToString() + "','" + model.ModifyTime.ToString() + "','" + model.RemoveTag.ToString() + "')");
                list.Add(builder.ToString());
            }
            try
            {
                // The whole batch is executed in one ExecuteSqlTran call, so the result reflects
                // the batch as a whole: true if the call returns, false if it throws.
                SQLiteHelper.ExecuteSqlTran(list);
                flag = true;
            }
            catch
            {
                // The exception is swallowed, so callers only see false and get no detail about
                // which statement failed.
                flag = false;
            }
            return flag;
        }

        //仅修改当前真实数据,并不创建新数据
        public bool UpdateOnly(List<WelriLix.Common.Receive.User> lstUser)
        {
            // Nothing to update counts as success.
            if (lstUser == null || lstUser.Count == 0)
            {
                return true;
            }
            bool flag = false;
            ArrayList list = new ArrayList();
            // Rows are matched by userNo, and only existing rows change: a user whose number is
            // absent produces a statement that affects zero rows, and no new row is created.
            foreach (WelriLix.Common.Receive.User model in lstUser)
            {
                StringBuilder builder = new System.Text.StringBuilder();
                builder.Append("update userInfo set ");
                // Only a subset of columns is written: email, post, headUrl and sigature are not
                // in the SET list, so their stored values are kept.
                builder.Append("userNo='" + SqlText(model.UserNo) + "',");
                builder.Append("ordId=" + model.OrdId.ToString() + ",");
                builder.Append("userName='" + SqlText(model.UserName) + "',");
                builder.Append("password='" + SqlText(model.Password) + "',");
                builder.Append("gender='" + SqlText(model.Gender) + "',");
                builder.Append("dayOfBirth='" + SqlText(model.DayOfBirth) + "',");
                builder.Append("telephone='" + SqlText(model.Telephone) + "',");
                builder.Append("joinTime='" + SqlText(model.JoinTime) + "',");
                builder.Append("userType=" + model.UserType.ToString() + ",");
                builder.Append("createTime=" + model.CreateTime.ToString() + ",");
                builder.Append("modifyTime=" + model.ModifyTime.ToString() + ",");
                builder.Append("removeTag=" + model.RemoveTag.ToString() + " ");
                // userNo appears both in SET and WHERE with the same value, so the row key stays
                // unchanged.
                builder.Append(" where userNo='" + SqlText(model.UserNo) + "' ");
                list.Add(builder.ToString());
            }
            try
            {
                // A successful return means the batch ran, not that any row matched; zero-row
                // updates still yield true.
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
        /// Overwrites every column except id for the rows whose userNo matches the model's UserNo.
        /// </summary>
        public bool Update(WelriLix.Common.Receive.User model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update userInfo set ");
            strSql.Append("userNo='" + SqlText(model.UserNo) + "',");
            strSql.Append("ordId=" + model.OrdId.ToString() + ",");
            strSql.Append("userName='" + SqlText(model.UserName) + "',");
            strSql.Append("password='" + SqlText(model.Password) + "',");
            strSql.Append("gender='" + SqlText(model.Gender) + "',");
            strSql.Append("dayOfBirth='" + SqlText(model.DayOfBirth) + "',");
            strSql.Append("telephone='" + SqlText(model.Telephone) + "',");
            strSql.Append("email='" + SqlText(model.Email) + "',");
            strSql.Append("post='" + SqlText(model.Post) + "',");
            strSql.Append("joinTime='" + SqlText(model.JoinTime) + "',");
            strSql.Append("headUrl='" + SqlText(model.HeadUrl) + "',");
            strSql.Append("sigature='" + SqlText(model.Sigature) + "',");
            strSql.Append("userType=" + model.UserType.ToString() + ",");
            strSql.Append("createTime=" + model.CreateTime.ToString() + ",");
            strSql.Append("modifyTime=" + model.ModifyTime.ToString() + ",");
            strSql.Append("removeTag=" + model.RemoveTag.ToString() + " ");
            // Matching on userNo means that if several rows share the number, all of them are
            // overwritten with the same values.
            strSql.Append(" where userNo='" + SqlText(model.UserNo) + "' ");
            // The affected row count decides the result: at least one row gives true, no matching
            // row gives false.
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
        /// Same as Update, except that telephone, email, post, headUrl and sigature are not
        /// written, so those stored values survive the call.
        /// </summary>
        public bool Update2(WelriLix.Common.Receive.User model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update userInfo set ");
            strSql.Append("userNo='" + SqlText(model.UserNo) + "',");
            strSql.Append("ordId=" + model.OrdId.ToString() + ",");
            strSql.Append("userName='" + SqlText(model.UserName) + "',");
            strSql.Append("password='" + SqlText(model.Password) + "',");
            strSql.Append("gender='" + SqlText(model.Gender) + "',");
            strSql.Append("dayOfBirth='" + SqlText(model.DayOfBirth) + "',");
            strSql.Append("joinTime='" + SqlText(model.JoinTime) + "',");
            strSql.Append("userType=" + model.UserType.ToString() + ",");
            strSql.Append("createTime=" + model.CreateTime.ToString() + ",");
            strSql.Append("modifyTime=" + model.ModifyTime.ToString() + ",");
            strSql.Append("removeTag=" + model.RemoveTag.ToString() + " ");
            // The where clause reuses the escaped UserNo, so a number such as A'1 matches the
            // stored A'1.
            strSql.Append(" where userNo='" + SqlText(model.UserNo) + "' ");
            // Returns true only when at least one row matched; Update(List) relies on false here
            // to decide that an insert is needed.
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
        /// Performs an update-or-insert for each user, one statement at a time and without a
        /// surrounding transaction; a null list throws on the foreach.
        /// </summary>
        public void Update(System.Collections.Generic.List<WelriLix.Common.Receive.User> users)
        {
            foreach (var user in users)
            {
                // Update2 returns false when no row has this userNo, which is the signal that the
                // user is new.
                if (!this.Update2(user))
                {
                    // The insert writes all columns, including those Update2 leaves out, so a new
                    // user gets email, post, headUrl and sigature stored while an existing one
                    // keeps its old values for those fields.
                    this.Insert(user);
                }
            }
        }

        #endregion



        /// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(int id)
		{
			
			// Deletes by the numeric primary key; the return reports whether any row was removed.
			StringBuilder strSql=new StringBuilder();
            strSql.Append("delete from userInfo ");
			strSql.Append(" where Id="+id.ToString() );
			// Zero affected rows, for example an id that does not exist, gives false rather than
			// an exception.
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
        /// 删除所有的记录
        /// </summary>
        /// <returns></returns>
        public bool DeleteAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from userInfo ");
            // Removes every row; an already empty table returns false because no rows were
            // affected.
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
		public WelriLix.PlainObject.Sqlite.userInfoModel GetModel(int Id)
		{
			
			// Fetches the row with the given Id and maps its first row onto a userInfoModel; null
			// is returned when no row matches.
			StringBuilder strSql=new StringBuilder();
            strSql.Append("select * from userInfo ");
			strSql.Append(" where Id="+Id.ToString() );
            WelriLix.PlainObject.Sqlite.userInfoModel model = new WelriLix.PlainObject.Sqlite.userInfoModel();
            // All columns come back as a DataTable, and only Rows[0] is read.
            DataTable ds = SQLiteHelper.GetDataTable(strSql.ToString());
			if(ds.Rows.Count>0)
			{
                // A NULL database value appears as DBNull, whose ToString is an empty string, so
                // the numeric fields are parsed only when non-empty and otherwise keep the model's
                // default; a non-numeric text value would make int.Parse throw.
                if (ds.Rows[0]["id"].ToString() != "")
				{
                    model.id = int.Parse(ds.Rows[0]["id"].ToString());
				}
                model.userNo = ds.Rows[0]["userNo"].ToString();
                if (ds.Rows[0]["ordId"].ToString() != "")
				{
                    model.ordId = int.Parse(ds.Rows[0]["ordId"].ToString());
				}
                model.userName = ds.Rows[0]["userName"].ToString();
                model.password = ds.Rows[0]["password"].ToString();
                model.gender = ds.Rows[0]["gender"].ToString();
                model.dayOfBirth = ds.Rows[0]["dayOfBirth"].ToString();
                model.telephone = ds.Rows[0]["telephone"].ToString();
                model.email = ds.Rows[0]["email"].ToString();
                model.post = ds.Rows[0]["post"].ToString();
                model.joinTime = ds.Rows[0]["joinTime"].ToString();
                model.headUrl = ds.Rows[0]["headUrl"].ToString();
                model.sigature = ds.Rows[0]["sigature"].ToString();
                if (ds.Rows[0]["userType"].ToString() != "")
				{
                    model.userType = int.Parse(ds.Rows[0]["userType"].ToString());
				}
                if (ds.Rows[0]["createTime"].ToString() != "")
				{
                    model.createTime = long.Parse(ds.Rows[0]["createTime"].ToString());
				}
                if (ds.Rows[0]["modifyTime"].ToString() != "")
				{
                    model.modifyTime = long.Parse(ds.Rows[0]["modifyTime"].ToString());
				}
                if (ds.Rows[0]["removeTag"].ToString() != "")
				{
                    model.removeTag = int.Parse(ds.Rows[0]["removeTag"].ToString());
				}
				// String columns are copied as they are, with NULL becoming an empty string
				// through ToString.
				return model;
			}
			else
			{
				return null;
			}
		}
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public WelriLix.PlainObject.Sqlite.userInfoModel GetModel(string UserNo)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from userInfo ");
            // Same lookup as GetModel(int) but keyed on the escaped user number; when several rows
            // share the number, only the first row returned is mapped.
            strSql.Append(" where userNo='" + SqlText(UserNo) + "'");
            WelriLix.PlainObject.Sqlite.userInfoModel model = new WelriLix.PlainObject.Sqlite.userInfoModel();
            DataTable ds = SQLiteHelper.GetDataTable(strSql.ToString());
            if (ds.Rows.Count > 0)
            {
                if (ds.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(ds.Rows[0]["id"].ToString());
                }
                model.userNo = ds.Rows[0]["userNo"].ToString();
                if (ds.Rows[0]["ordId"].ToString() != "")
                {
                    model.ordId = int.Parse(ds.Rows[0]["ordId"].ToString());
                }
                model.userName = ds.Rows[0]["userName"].ToString();
                model.password = ds.Rows[0]["password"].ToString();
                model.gender = ds.Rows[0]["gender"].ToString();
                model.dayOfBirth = ds.Rows[0]["dayOfBirth"].ToString();
                model.telephone = ds.Rows[0]["telephone"].ToString();
                model.email = ds.Rows[0]["email"].ToString();
                model.post = ds.Rows[0]["post"].ToString();
                model.joinTime = ds.Rows[0]["joinTime"].ToString();
                model.headUrl = ds.Rows[0]["headUrl"].ToString();
                model.sigature = ds.Rows[0]["sigature"].ToString();
                if (ds.Rows[0]["userType"].ToString() != "")
                {
                    model.userType = int.Parse(ds.Rows[0]["userType"].ToString());
                }
                if (ds.Rows[0]["createTime"].ToString() != "")
                {
                    model.createTime = long.Parse(ds.Rows[0]["createTime"].ToString());
                }
                if (ds.Rows[0]["modifyTime"].ToString() != "")
                {
                    model.modifyTime = long.Parse(ds.Rows[0]["modifyTime"].ToString());
                }
                if (ds.Rows[0]["removeTag"].ToString() != "")
                {
                    model.removeTag = int.Parse(ds.Rows[0]["removeTag"].ToString());
                }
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
			strSql.Append(" FROM userInfo ");
			// An empty or whitespace-only filter returns the whole table; otherwise strWhere is
			// appended after " where " exactly as given, so the caller supplies complete SQL
			// condition text such as removeTag=0. A null strWhere throws on Trim.
			if(strWhere.Trim()!="")
			{
				strSql.Append(" where "+strWhere);
			}
			return SQLiteHelper.GetDataTable(strSql.ToString());
		}

        /// <summary>
        /// Converts every row of the table into a User; the type argument is not consulted and the
        /// result is always a List of User. A null or empty table returns null, not an empty list,
        /// so callers must check for null.
        /// </summary>
        public List<User> UserDataSetToList<T>(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return null;
            }
            List<User> list = new List<User>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                // Activator.CreateInstance needs User to have a public parameterless constructor;
                // fields not set below keep their default values.
                User user = Activator.CreateInstance<User>();
                if (dataTable.Rows[i]["id"].ToString() != "")
                {
                    user.Id = int.Parse(dataTable.Rows[i]["id"].ToString());
                }
                user.UserNo = dataTable.Rows[i]["userNo"].ToString();
                if (dataTable.Rows[i]["ordId"].ToString() != "")
                {
                    // ordId is parsed as a double here, unlike GetModel which parses it as an int,
                    // so a stored 7 becomes 7.0 on the User.
                    user.OrdId = double.Parse(dataTable.Rows[i]["ordId"].ToString());
                }
                user.UserName = dataTable.Rows[i]["userName"].ToString();
                user.Password = dataTable.Rows[i]["password"].ToString();
                user.Gender = dataTable.Rows[i]["gender"].ToString();
                user.DayOfBirth = dataTable.Rows[i]["dayOfBirth"].ToString();
                user.Telephone = dataTable.Rows[i]["telephone"].ToString();
                user.Email = dataTable.Rows[i]["email"].ToString();
                user.Post = dataTable.Rows[i]["post"].ToString();
                user.JoinTime = dataTable.Rows[i]["joinTime"].ToString();
                user.HeadUrl = dataTable.Rows[i]["headUrl"].ToString();
                user.Sigature = dataTable.Rows[i]["sigature"].ToString();
                // The same empty-string check as in GetModel skips NULL columns, leaving UserType,
                // CreateTime, ModifyTime and RemoveTag at their defaults when absent.
                if (dataTable.Rows[i]["userType"].ToString() != "")
                {
                    user.UserType = int.Parse(dataTable.Rows[i]["userType"].ToString());
                }
                if (dataTable.Rows[i]["createTime"].ToString() != "")
                {
                    user.CreateTime = long.Parse(dataTable.Rows[i]["createTime"].ToString());
                }
                if (dataTable.Rows[i]["modifyTime"].ToString() != "")
                {
                    user.ModifyTime = long.Parse(dataTable.Rows[i]["modifyTime"].ToString());
                }
                if (dataTable.Rows[i]["removeTag"].ToString() != "")
                {
                    user.RemoveTag = int.Parse(dataTable.Rows[i]["removeTag"].ToString());
                }
                list.Add(user);
            }
            return list;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public List<User> GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM userInfo ");
            // Loads every row, including ones with any removeTag value, and maps them through
            // UserDataSetToList, so an empty table yields null.
            return UserDataSetToList<User>(SQLiteHelper.GetDataTable(strSql.ToString()));
        }
        #endregion
	}
}
