/*
 * Reads and writes rows of the SQLite userInfo table by building SQL text and passing it to
 * SQLiteHelper, plus two small pass-throughs to usersettingDAL. Every string value goes through
 * SqlEscape and is wrapped in single quotes, while numeric values are written bare, so each
 * statement is plain text with no parameters. Batch methods collect one statement per User into an
 * ArrayList and run them together with ExecuteSqlTran, turning any exception into false.
 * Single-row methods report success by the affected-row count instead. Updates find rows by
 * userNo, while lookups by number and deletes use id. Reads map columns back into either
 * userInfoModel or User.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 数据访问类:userInfo
    /// </summary>
    public class userInfoDAL
    {
        /// <summary>
        /// Holds no instance fields; every instance method works only through SQLiteHelper, so
        /// creating a new instance per call costs nothing beyond the allocation.
        /// </summary>
        public userInfoDAL()
        { }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal, e.g. O'Neil
        /// becomes O''Neil. Null passes through as null, and C# string concatenation turns it into
        /// nothing, so a null field is written as the empty literal ''.
        /// </summary>
        private static string SqlEscape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Forwards a named setting and its value to usersettingDAL.Update through a fresh instance
        /// on each call; whatever that call returns is discarded.
        /// </summary>
        private void InitalSysSettingTableInfo(string pname,string value)
        {
            usersettingDAL dal = new usersettingDAL();
            dal.Update(pname, value);
        }
        /// <summary>
        /// Trims surrounding whitespace from userNo before passing it to the single-argument
        /// usersettingDAL.Update and returns that call's result; a null userNo throws from Trim
        /// before any database work.
        /// </summary>
        public static bool UpdaterSysSettingUserNo(string userNo)
        {

            usersettingDAL _db = new usersettingDAL();

            return _db.Update(userNo.Trim());

        }
        #region  BasicMethod

        /// <summary>
        /// Evaluated once, when the type is first used: the base directory of the running
        /// application domain with surrounding whitespace trimmed.
        /// </summary>
        public static string AppDirectory = AppDomain.CurrentDomain.BaseDirectory.Trim();

        /// <summary>
        /// 得到最大ID
        /// </summary>
        public int GetMaxId()
        {
            // Delegates entirely to SQLiteHelper.GetMaxID, naming the Id column and the userInfo
            // table.
            return WelriLix.SQLite.SQLiteHelper.GetMaxID("Id", "userInfo");
        }

        public bool UpdateRemoveTag(List<User> lstUser)
        {
            // A null or empty batch counts as success and sends no statement.
            if (lstUser == null || lstUser.Count == 0)
            {
                return true;
            }

            // Template filled once per user: {0} takes the bare numeric tag and {1} the escaped
            // user number inside quotes.
            string strSql = "update userInfo set removeTag={0} where userNo='{1}'";

            bool flag = false;

            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();

            foreach (User user  in lstUser)
            {
                // Example: UserNo O'Neil with RemoveTag 1 yields update userInfo set removeTag=1
                // where userNo='O''Neil'.
                string curSql = string.Format(strSql, user.RemoveTag, SqlEscape(user.UserNo));
                arrayList.Add(curSql);
            }

            try
            {
                // All statements go to ExecuteSqlTran in one call, so the batch runs as a single
                // unit; a user number that matches no row is not an error and still yields true.
                SQLiteHelper.ExecuteSqlTran(arrayList);
                flag = true;
            }
            catch
            { 
                // Every exception type maps to a false result, and no detail reaches the caller.
                flag = false;   
            }
            return flag;
        }

        /// <summary>
        /// Runs immediately with no transaction and returns nothing, so the caller cannot tell
        /// whether any row matched; exceptions from the helper propagate.
        /// </summary>
        public void UpdateRemoveTag(string userNo, int removeTag)
        {
            string strSql = string.Format("update userInfo set removeTag={0} where userNo='{1}'", removeTag, SqlEscape(userNo));

            SQLiteHelper.ExecuteNonQuery(strSql);

        }

        public void UpdateDbVersion(int version)
        {
            // Only version 1 has a migration. Any other number falls through and changes nothing.
            switch (version)
            {
                case 1://将1.1版本的字段从char(10)->char(100)

                    // The table is rebuilt rather than altered in place. The old table is renamed
                    // and its indexes dropped, a new table with wider columns is created, every
                    // row is copied, and then the renamed copy is dropped. The order matters: the
                    // copy needs both tables to exist, and the final drop must come last. The
                    // insert lists id explicitly, so existing ids are kept despite AUTOINCREMENT.
                    SQLiteHelper.ExecuteSqlTran(new System.Collections.ArrayList() {
                        "alter table userInfo rename to UserTemp",
                        "drop index idx_userInfo_Id",//drop 索引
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


                    });//SQLite 不支持update .. select,故需要先改名,执行创建新表的事务,最后删除原有的表

                    break;
            }
        }




        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int Id)
        {
            // Id is an int, so it is appended without quotes; the helper decides existence from
            // the count(1) result.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from userInfo");
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Insert(User model)
        {
            // id is left out of the column list so SQLite assigns it through AUTOINCREMENT. The
            // column list and the value list must stay in the same order.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into userInfo(");
            strSql.Append("userNo,ordId,userName,password,gender,dayOfBirth,telephone,email,post,joinTime,headUrl,sigature,userType,createTime,modifyTime,removeTag)");
            strSql.Append(" values (");
            // String fields are escaped and quoted and OrdId goes in bare. userType, createTime,
            // modifyTime and removeTag are quoted text, which SQLite stores as integers because of
            // the INTEGER column affinity.
            strSql.Append("'" + SqlEscape(model.UserNo) + "'," + model.OrdId.ToString() + ",'" + SqlEscape(model.UserName) + "','" + SqlEscape(model.Password) + "','" + SqlEscape(model.Gender) + "','" + SqlEscape(model.DayOfBirth) + "','" + SqlEscape(model.Telephone) + "','" + SqlEscape(model.Email) + "','" + SqlEscape(model.Post) + "','" + SqlEscape(model.JoinTime) + "','" + SqlEscape(model.HeadUrl) + "','" + SqlEscape(model.Sigature) + "','" + model.UserType.ToString() + "','" + model.CreateTime.ToString() + "','" + model.ModifyTime.ToString() + "','" + model.RemoveTag.ToString() + "')");
            object obj = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            // Returns the helper's result converted to int, or 1 when the helper gives back null.
            if (obj == null)
            {
                return 1;
            }
            else
            {
                return Convert.ToInt32(obj);
            }
        }


        public bool Insert(List<User> userList)
        {
            // A null or empty list counts as success without touching the database.
            if (userList == null || userList.Count == 0)
            {
                return true;
            }

            bool flag = false;

            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();

            // Builds one statement per user with the same column layout as the single-row Insert;
            // both must change together if the schema changes.
            foreach (User model in userList)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into userInfo(");
                strSql.Append("userNo,ordId,userName,password,gender,dayOfBirth,telephone,email,post,joinTime,headUrl,sigature,userType,createTime,modifyTime,removeTag)");
                strSql.Append(" values (");
                strSql.Append("'" + SqlEscape(model.UserNo) + "'," + model.OrdId.ToString() + ",'" + SqlEscape(model.UserName) + "','" + SqlEscape(model.Password) + "','" + SqlEscape(model.Gender) + "','" + SqlEscape(model.DayOfBirth) + "','" + SqlEscape(model.Telephone) + "','" + SqlEscape(model.Email) + "','" + SqlEscape(model.Post) + "','" + SqlEscape(model.JoinTime) + "','" + SqlEscape(model.HeadUrl) + "','" + SqlEscape(model.Sigature) + "','" + model.UserType.ToString() + "','" + model.CreateTime.ToString() + "','" + model.ModifyTime.ToString() + "','" + model.RemoveTag.ToString() + "')");

                arrayList.Add(strSql.ToString());
            }

            try
            {
                // Statements run together in one ExecuteSqlTran call. Any exception yields false,
                // with no indication of which user caused it.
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
        /// 批量更新数据(不更新email,post,headUrl,sigature)
        /// </summary>
        public bool UpdateOnly(List<User> lstUser)
        {
            // Nothing to do for a null or empty list, which counts as success.
            if (lstUser == null || lstUser.Count == 0)
            {
                return true;
            }

            bool flag = false;

            System.Collections.ArrayList arrayList = new System.Collections.ArrayList();

            // Each row is matched by userNo. email, post, headUrl and sigature keep their stored
            // values; telephone, unlike in Update2, is overwritten.
            foreach (User model in lstUser)
            {
                StringBuilder strSql = new StringBuilder();

                strSql.Append("update userInfo set ");
                strSql.Append("userNo='" + SqlEscape(model.UserNo) + "',");
                strSql.Append("ordId=" + model.OrdId.ToString() + ",");
                strSql.Append("userName='" + SqlEscape(model.UserName) + "',");
                strSql.Append("password='" + SqlEscape(model.Password) + "',");
                strSql.Append("gender='" + SqlEscape(model.Gender) + "',");
                strSql.Append("dayOfBirth='" + SqlEscape(model.DayOfBirth) + "',");
                strSql.Append("telephone='" + SqlEscape(model.Telephone) + "',");
                strSql.Append("joinTime='" + SqlEscape(model.JoinTime) + "',");
                strSql.Append("userType=" + model.UserType.ToString() + ",");
                strSql.Append("createTime=" + model.CreateTime.ToString() + ",");
                strSql.Append("modifyTime=" + model.ModifyTime.ToString() + ",");
                strSql.Append("removeTag=" + model.RemoveTag.ToString() + " ");
                // A userNo that matches nothing is skipped without error, because an update
                // touching zero rows raises no exception.
                strSql.Append(" where userNo='" + SqlEscape(model.UserNo) + "' ");

                arrayList.Add(strSql.ToString());
            }

            try
            {
                // The whole batch goes through one ExecuteSqlTran call. Any exception turns into
                // false for the entire list.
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
        /// 更新一条数据(更新包括userNo信息更新)
        /// </summary>
        public bool Update(User model)
        {
            // Writes every column except id. userNo is both set and used in the where clause with
            // the same value, so the row's userNo never changes.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update userInfo set ");
            strSql.Append("userNo='" + SqlEscape(model.UserNo) + "',");
            strSql.Append("ordId=" + model.OrdId.ToString() + ",");
            strSql.Append("userName='" + SqlEscape(model.UserName) + "',");
            strSql.Append("password='" + SqlEscape(model.Password) + "',");
            strSql.Append("gender='" + SqlEscape(model.Gender) + "',");
            strSql.Append("dayOfBirth='" + SqlEscape(model.DayOfBirth) + "',");
            strSql.Append("telephone='" + SqlEscape(model.Telephone) + "',");
            strSql.Append("email='" + SqlEscape(model.Email) + "',");
            strSql.Append("post='" + SqlEscape(model.Post) + "',");
            strSql.Append("joinTime='" + SqlEscape(model.JoinTime) + "',");
            strSql.Append("headUrl='" + SqlEscape(model.HeadUrl) + "',");
            strSql.Append("sigature='" + SqlEscape(model.Sigature) + "',");
            strSql.Append("userType=" + model.UserType.ToString() + ",");
            strSql.Append("createTime=" + model.CreateTime.ToString() + ",");
            strSql.Append("modifyTime=" + model.ModifyTime.ToString() + ",");
            strSql.Append("removeTag=" + model.RemoveTag.ToString() + " ");
            strSql.Append(" where userNo='" + SqlEscape(model.UserNo) + "' ");
            // True only when at least one row matched; if several rows share the userNo, all of
            // them are overwritten.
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
        /// 更新一条数据(更新不包括userNo信息更新)
        /// 为了 性能考虑将telephone,email,post,headurl,sigature 字段不考虑!
        /// </summary>
        public bool Update2(User model)
        {
            // Leaves telephone, email, post, headUrl and sigature as stored; otherwise it matches
            // Update. Its false result for an unknown userNo drives the insert fallback in
            // Update(List<User>).
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update userInfo set ");
            strSql.Append("userNo='" + SqlEscape(model.UserNo) + "',");
            strSql.Append("ordId=" + model.OrdId.ToString() + ",");
            strSql.Append("userName='" + SqlEscape(model.UserName) + "',");
            strSql.Append("password='" + SqlEscape(model.Password) + "',");
            strSql.Append("gender='" + SqlEscape(model.Gender) + "',");
            strSql.Append("dayOfBirth='" + SqlEscape(model.DayOfBirth) + "',");
            strSql.Append("joinTime='" + SqlEscape(model.JoinTime) + "',");
            strSql.Append("userType=" + model.UserType.ToString() + ",");
            strSql.Append("createTime=" + model.CreateTime.ToString() + ",");
            strSql.Append("modifyTime=" + model.ModifyTime.ToString() + ",");
            strSql.Append("removeTag=" + model.RemoveTag.ToString() + " ");
            strSql.Append(" where userNo='" + SqlEscape(model.UserNo) + "' ");
            // False means no row carried this userNo, which is how callers tell an update from a
            // missing record.
            if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }



        public void Update(List<User> users)
        {

            // Upsert by userNo: each user is first tried with Update2 and inserted with all
            // columns only when no row matched. Example: of two users where only the first exists,
            // the first keeps its stored email and the second is inserted with its own. Calls run
            // one by one with no surrounding transaction, so an exception partway leaves earlier
            // users written. A null list throws at the foreach.
            foreach (var user in users)
            {
                if (!(Update2(user)))
                {
                    Insert(user);
                }
            }

        }


        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from userInfo ");
            strSql.Append(" where Id=" + id.ToString());
            // False means no row had that id.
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
        /// 删除所有数据
        /// </summary>
        public bool DeleteAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from userInfo ");
            // Returns false when the table was already empty, since zero rows were affected; that
            // is not an error.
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
        public userInfoModel GetModel(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from userInfo ");
            strSql.Append(" where Id=" + Id.ToString());
            // The model is allocated before the query but returned only when a row exists;
            // otherwise the result is null.
            userInfoModel model = new userInfoModel();
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            // Only the first row is read. DBNull converts to an empty string, so the != "" checks
            // leave numeric fields at their defaults instead of letting Parse throw, and null text
            // columns come back as "".
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(dt.Rows[0]["id"].ToString());
                }
                model.userNo = dt.Rows[0]["userNo"].ToString();
                if (dt.Rows[0]["ordId"].ToString() != "")
                {
                    // ordId is parsed as int here, whereas UserDataSetToList parses the same
                    // column as double.
                    model.ordId = int.Parse(dt.Rows[0]["ordId"].ToString());
                }
                model.userName = dt.Rows[0]["userName"].ToString();
                model.password = dt.Rows[0]["password"].ToString();
                model.gender = dt.Rows[0]["gender"].ToString();
                model.dayOfBirth = dt.Rows[0]["dayOfBirth"].ToString();
                model.telephone = dt.Rows[0]["telephone"].ToString();
                model.email = dt.Rows[0]["email"].ToString();
                model.post = dt.Rows[0]["post"].ToString();
                model.joinTime = dt.Rows[0]["joinTime"].ToString();
                model.headUrl = dt.Rows[0]["headUrl"].ToString();
                model.sigature = dt.Rows[0]["sigature"].ToString();
                if (dt.Rows[0]["userType"].ToString() != "")
                {
                    model.userType = int.Parse(dt.Rows[0]["userType"].ToString());
                }
                if (dt.Rows[0]["createTime"].ToString() != "")
                {
                    model.createTime = long.Parse(dt.Rows[0]["createTime"].ToString());
                }
                if (dt.Rows[0]["modifyTime"].ToString() != "")
                {
                    model.modifyTime = long.Parse(dt.Rows[0]["modifyTime"].ToString());
                }
                if (dt.Rows[0]["removeTag"].ToString() != "")
                {
                    model.removeTag = int.Parse(dt.Rows[0]["removeTag"].ToString());
                }
                return model;
            }
            else
            {
                return null;
            }
        }

        public userInfoModel GetModel(string UserNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from userInfo ");
            // Same mapping as GetModel(int), but the row is found by the escaped user number; when
            // several rows share it, the first row SQLite returns is used.
            strSql.Append(" where userNo='" + SqlEscape(UserNo) + "'");
            userInfoModel model = new userInfoModel();
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(dt.Rows[0]["id"].ToString());
                }
                model.userNo = dt.Rows[0]["userNo"].ToString();
                if (dt.Rows[0]["ordId"].ToString() != "")
                {
                    model.ordId = int.Parse(dt.Rows[0]["ordId"].ToString());
                }
                model.userName = dt.Rows[0]["userName"].ToString();
                model.password = dt.Rows[0]["password"].ToString();
                model.gender = dt.Rows[0]["gender"].ToString();
                model.dayOfBirth = dt.Rows[0]["dayOfBirth"].ToString();
                model.telephone = dt.Rows[0]["telephone"].ToString();
                model.email = dt.Rows[0]["email"].ToString();
                model.post = dt.Rows[0]["post"].ToString();
                model.joinTime = dt.Rows[0]["joinTime"].ToString();
                model.headUrl = dt.Rows[0]["headUrl"].ToString();
                model.sigature = dt.Rows[0]["sigature"].ToString();
                if (dt.Rows[0]["userType"].ToString() != "")
                {
                    model.userType = int.Parse(dt.Rows[0]["userType"].ToString());
                }
                if (dt.Rows[0]["createTime"].ToString() != "")
                {
                    model.createTime = long.Parse(dt.Rows[0]["createTime"].ToString());
                }
                if (dt.Rows[0]["modifyTime"].ToString() != "")
                {
                    model.modifyTime = long.Parse(dt.Rows[0]["modifyTime"].ToString());
                }
                if (dt.Rows[0]["removeTag"].ToString() != "")
                {
                    model.removeTag = int.Parse(dt.Rows[0]["removeTag"].ToString());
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
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM userInfo ");
            // strWhere is appended verbatim after where, so the caller supplies a complete
            // condition and does its own quoting. An empty or whitespace-only string returns every
            // row, and a null one throws on Trim.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }
        /// <summary>
        /// 将数据表转换为用户列表
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public List<User> UserDataSetToList<T>(DataTable dataTable)
        {
            // Returns null rather than an empty list for a null or empty table, so callers must
            // check for null before iterating.
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return null;
            }

            List<User> modelList = new List<User>();

            for (int n = 0; n < dataTable.Rows.Count; n++)
            {



                // Each row gets a new User, filled with the same empty-string guards as GetModel
                // but into User's properties.
                var user = new User();

                if (dataTable.Rows[n]["id"].ToString() != "")
                {
                    user.Id = int.Parse(dataTable.Rows[n]["id"].ToString());
                }
                user.UserNo = dataTable.Rows[n]["userNo"].ToString();
                if (dataTable.Rows[n]["ordId"].ToString() != "")
                {
                    // ordId is read as double, so a stored fractional value survives here.
                    user.OrdId = double.Parse(dataTable.Rows[n]["ordId"].ToString());
                }
                user.UserName = dataTable.Rows[n]["userName"].ToString();
                user.Password = dataTable.Rows[n]["password"].ToString();
                user.Gender = dataTable.Rows[n]["gender"].ToString();
                user.DayOfBirth = dataTable.Rows[n]["dayOfBirth"].ToString();
                user.Telephone = dataTable.Rows[n]["telephone"].ToString();
                user.Email = dataTable.Rows[n]["email"].ToString();
                user.Post = dataTable.Rows[n]["post"].ToString();
                user.JoinTime = dataTable.Rows[n]["joinTime"].ToString();
                user.HeadUrl = dataTable.Rows[n]["headUrl"].ToString();
                user.Sigature = dataTable.Rows[n]["sigature"].ToString();
                if (dataTable.Rows[n]["userType"].ToString() != "")
                {
                    user.UserType = int.Parse(dataTable.Rows[n]["userType"].ToString());
                }
                if (dataTable.Rows[n]["createTime"].ToString() != "")
                {
                    user.CreateTime = long.Parse(dataTable.Rows[n]["createTime"].ToString());
                }
                if (dataTable.Rows[n]["modifyTime"].ToString() != "")
                {
                    user.ModifyTime = long.Parse(dataTable.Rows[n]["modifyTime"].ToString());
                }
                if (dataTable.Rows[n]["removeTag"].ToString() != "")
                {
                    user.RemoveTag = int.Parse(dataTable.Rows[n]["removeTag"].ToString());
                }
         

                modelList.Add(user);
            }

            return modelList;



        }

        /// <summary>
        /// 获得所有数据的列表
        /// </summary>
        public List<User> GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM userInfo ");


            // The result is null, not an empty list, when userInfo has no rows.
            return UserDataSetToList<User>(SQLiteHelper.GetDataTable(strSql.ToString()));
        }


        #endregion  BasicMethod
    }
}
