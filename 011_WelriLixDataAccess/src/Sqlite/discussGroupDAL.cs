/*
 * Stores and reads discussion group rows in the discussGroup SQLite table by building SQL text for
 * SQLiteHelper, with SqlText doubling single quotes in every quoted text value. The single Insert
 * and both Delete overloads first query through GetList with a where clause. Insert skips the
 * write when the groupName already exists, Delete skips when nothing matches, and both report
 * success in the skipped case. The list Insert runs all its statements through ExecuteSqlTran and
 * reports any exception as false. Reads return a DataTable, or one discussGroupModel or null from
 * GetModel.
 */
using System;
using System.Text;
using WelriLix.SQLite;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 讨论组
    /// </summary>
    public class discussGroupDAL
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // A null value stays null, and concatenation then writes it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        #region  BasicMethod

        /// <summary>
        /// 得到最大ID
        /// </summary>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("id", "discussGroup");
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from discussGroup");
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }


        /// <summary>
        /// 增加一条数据
        /// 是否成功, 0:失败，1:成功
        /// </summary>
        public int Insert(discussGroupModel model)
        {

            #region 群组已经存在就不再进行群组添加
            // The existence check uses the trimmed name, but the insert below stores
            // model.groupName as given. A null groupName throws at Trim.
            string strWhere = "groupName='" + SqlText(model.groupName.Trim()) + "'";
            DataTable table = GetList(strWhere);
            // A row is added only when no row has this name; otherwise the method returns 1
            // without writing.
            if (table.Rows.Count == 0)
            {
                StringBuilder strSql2 = new StringBuilder();
                strSql2.Append("insert into discussGroup(");
                strSql2.Append("createTime,groupName,naturalName,subject,desc,maxUsers)");
                strSql2.Append(" values (");
                strSql2.Append("'" + SqlText(model.createTime) + "','" + SqlText(model.groupName) + "','" + SqlText(model.naturalName) + "','" + SqlText(model.subject) + "','" + SqlText(model.desc) + "'," + model.maxUsers.ToString() + ")");
                // The helper's result is passed through Convert.ToInt32 and returned; the null
                // branch returns 1.
                object obj2 = SQLiteHelper.ExecuteNonQuery(strSql2.ToString());
                if (obj2 == null)
                {
                    return 1;
                }
                else
                {
                    return Convert.ToInt32(obj2);
                }
            }
            #endregion
            
            return 1;
        }

        /// <summary>
        /// No existence check is made here, so names already in the table are inserted again. A
        /// null list throws at the foreach, and an empty one hands an empty batch to
        /// ExecuteSqlTran.
        /// </summary>
        public bool Insert(List<discussGroupModel> discussGroupList)
        {
            ArrayList al = new ArrayList();

            bool isSuccess = false;
            //准备执行插入SQL语句
            foreach (discussGroupModel model in discussGroupList)
            {
                StringBuilder strSql2 = new StringBuilder();
                strSql2.Append("insert into discussGroup(");
                strSql2.Append("createTime,groupName,naturalName,subject,desc,maxUsers)");
                strSql2.Append(" values (");
                strSql2.Append("'" + SqlText(model.createTime) + "','" + SqlText(model.groupName) + "','" + SqlText(model.naturalName) + "','" + SqlText(model.subject) + "','" + SqlText(model.desc) + "'," + model.maxUsers.ToString() + ")");
                al.Add(strSql2.ToString());
            }
            // Any exception from the batch is swallowed and returned as false.
            try
            {
                SQLiteHelper.ExecuteSqlTran(al);
                isSuccess = true;
            }
            catch
            {
                isSuccess = false;
            }
            return isSuccess;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(discussGroupModel model)
        {
            // Matches by id and overwrites every other column, groupName included. Returns true
            // only when ExecuteNonQuery reports more than zero.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update discussGroup set ");
            strSql.Append("createTime='" + SqlText(model.createTime) + "',");
            strSql.Append("groupName='" + SqlText(model.groupName) + "',");
            strSql.Append("naturalName='" + SqlText(model.naturalName) + "',");
            strSql.Append("subject='" + SqlText(model.subject) + "',");
            strSql.Append("desc='" + SqlText(model.desc) + "',");
            strSql.Append("maxUsers=" + model.maxUsers.ToString() + " ");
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
            // A missing id returns true, so false means the row was found but the delete reported
            // no rows.
            string strWhere = "id=" + id.ToString();

            #region 当前可能存在记录的时候才执行删除
            if (GetList(strWhere).Rows.Count != 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from discussGroup ");
                strSql.Append(" where id=" + id.ToString());
                if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            #endregion

            return true;
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(string groupName)
        {
            #region 当前可能存在记录的时候才执行删除
            // Works like the id overload but matches by name; unlike Insert, the name is not
            // trimmed.
            string str = "groupName='" + SqlText(groupName) + "'";
            if (GetList(str).Rows.Count != 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from discussGroup ");
                strSql.Append(" where groupName='" + SqlText(groupName) + "'");
                if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            #endregion

            return true;
        }
        /// <summary>
        /// Deletes every row. An already empty table returns false, because the helper then reports
        /// zero.
        /// </summary>
        public bool DeleteAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from discussGroup ");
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
        public discussGroupModel GetModel(int Id)
        {
            // Reads only the first row and returns null when the id is absent. The empty checks
            // keep Int32.Parse from failing on a database null in id or maxUsers.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from discussGroup ");
            strSql.Append(" where id=" + Id.ToString());
            discussGroupModel model = new discussGroupModel();
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0)
            {

                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = Int32.Parse(dt.Rows[0]["id"].ToString());
                }
                model.createTime = dt.Rows[0]["createTime"].ToString();
                model.groupName = dt.Rows[0]["groupName"].ToString();
                model.naturalName = dt.Rows[0]["naturalName"].ToString();
                model.subject = dt.Rows[0]["subject"].ToString();
                model.desc = dt.Rows[0]["desc"].ToString();
                if (dt.Rows[0]["maxUsers"].ToString() != "")
                {
                    model.maxUsers = Int32.Parse(dt.Rows[0]["maxUsers"].ToString());
                }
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
        public discussGroupModel GetModel(string groupNo)
        {
            // Uses the same mapping as the id overload but matches by groupName. If several rows
            // share the name, only the first row the query returns is used.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from discussGroup ");
            strSql.Append(" where groupName='" + SqlText(groupNo) + "'");
            discussGroupModel model = new discussGroupModel();
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0)
            {

                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = Int32.Parse(dt.Rows[0]["id"].ToString());
                }
                model.createTime = dt.Rows[0]["createTime"].ToString();
                model.groupName = dt.Rows[0]["groupName"].ToString();
                model.naturalName = dt.Rows[0]["naturalName"].ToString();
                model.subject = dt.Rows[0]["subject"].ToString();
                model.desc = dt.Rows[0]["desc"].ToString();
                if (dt.Rows[0]["maxUsers"].ToString() != "")
                {
                    model.maxUsers = Int32.Parse(dt.Rows[0]["maxUsers"].ToString());
                }
                return model;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// 按条件查询讨论组数据
        /// </summary>
        /// <param name="strWhere"></param>
        /// <returns></returns>
        public DataTable GetList(string strWhere)
        {
            // strWhere is appended after where as raw SQL, so callers quote and escape their own
            // values, as Insert and Delete do with SqlText. A blank string returns every row, and
            // a null string throws at Trim.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM discussGroup ");

            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// 查询所有讨论组数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllList()
        {
            // Gives the same result as GetList with a blank condition.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM discussGroup ");

            return SQLiteHelper.GetDataTable(strSql.ToString());
        }
        #endregion  BasicMethod
    }
}
