/*
 * Keeps the discussGroup table in SQLite by building SQL text with StringBuilder and running it
 * through SQLiteHelper. Text columns are wrapped in single quotes after SqlText doubles any quote
 * inside them, and numbers are appended directly. GetList is the shared lookup: Insert and both
 * Delete overloads query it with a WHERE fragment first to decide whether to write, so the
 * existence check and the write are separate statements. Only the batch insert catches exceptions,
 * and only those thrown from ExecuteSqlTran.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using WelriLix.PlainObject.Sqlite;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    public class discussGroupDAL
    {
        /// <summary>
        /// 获取最大主键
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
            // Id is an int, so it is appended unquoted.
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Insert(discussGroupModel model)
        {
            // The duplicate check uses the trimmed groupName, but the row is stored with
            // model.groupName as given. A null groupName throws at Trim.
            string strWhere = "groupName='" + SqlText(model.groupName.Trim()) + "'";
            // If a row with that name already exists, nothing is written and 1 is returned.
            if (GetList(strWhere).Rows.Count == 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into discussGroup(");
                strSql.Append("createTime,groupName,naturalName,subject,desc,maxUsers)");
                strSql.Append(" values (");
                strSql.Append("'" + SqlText(model.createTime) + "','" + SqlText(model.groupName) + "','" + SqlText(model.naturalName) + "','" + SqlText(model.subject) + "','" + SqlText(model.desc) + "'," + model.maxUsers.ToString() + ")");
                // The ExecuteNonQuery result is held in obj. A null gives 1; otherwise the value
                // is converted to int and returned.
                Object obj = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
                if (obj == null)
                {
                    return 1;
                }
                else
                {
                    return Convert.ToInt32(obj);
                }
            }
            return 1;

        }

        /// <summary>
        /// 批量插入数据
        /// </summary>
        /// <param name="discussGroupList"></param>
        /// <returns></returns>
        public bool Insert(List<discussGroupModel> discussGroupList)
        {
            // There are no null or duplicate checks here. A null list throws at foreach, outside
            // the try, and each model yields an insert even when its groupName is already stored.
            ArrayList arrayList = new ArrayList();
            bool flag = false;
            foreach (var model in discussGroupList)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into discussGroup(");
                strSql.Append("createTime,groupName,naturalName,subject,desc,maxUsers)");
                strSql.Append(" values (");
                strSql.Append("'" + SqlText(model.createTime) + "','" + SqlText(model.groupName) + "','" + SqlText(model.naturalName) + "','" + SqlText(model.subject) + "','" + SqlText(model.desc) + "'," + model.maxUsers.ToString() + ")");
                arrayList.Add(strSql.ToString());
            }
            // Exceptions from ExecuteSqlTran become a false return.
            try
            {
                SQLiteHelper.ExecuteSqlTran(arrayList);
                flag = true;
            }
            catch (Exception)
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(discussGroupModel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update discussGroup set ");
            strSql.Append("createTime='" + SqlText(model.createTime) + "',");
            strSql.Append("groupName='" + SqlText(model.groupName) + "',");
            strSql.Append("naturalName='" + SqlText(model.naturalName) + "',");
            strSql.Append("subject='" + SqlText(model.subject) + "',");
            strSql.Append("desc='" + SqlText(model.desc) + "',");
            strSql.Append("maxUsers=" + model.maxUsers.ToString() + " ");
            // Every column, groupName included, is overwritten for the row with model.id. The
            // method returns false when no row has that id.
            strSql.Append(" where id=" + model.id.ToString() + " ");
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
            string strWhere = "id=" + id.ToString();
            // The DELETE runs only when GetList finds the id. An absent id returns true, so true
            // means no such row remains, while false means the DELETE reported zero rows.
            if (GetList(strWhere).Rows.Count != 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from discussGroup ");
                strSql.Append(" where id=" + id.ToString());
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
            return true;
        }

        /// <summary>
        /// 通过组名删除讨论组
        /// </summary>
        public bool Delete(string groupName)
        {
            // Same pattern keyed by groupName: every row with that name is removed, and a name
            // that is not stored still returns true.
            string strWhere = "groupName='" + SqlText(groupName) + "'";
            if (GetList(strWhere).Rows.Count != 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from discussGroup ");
                strSql.Append(" where groupName='" + SqlText(groupName) + "'");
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
            return true;
        }

        /// <summary>
        /// 删除所有记录
        /// </summary>
        public bool DeleteAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from discussGroup ");
            int rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            // Returns false when the table was already empty, because the DELETE then reports zero
            // rows.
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
        public discussGroupModel GetModel(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from discussGroup ");
            strSql.Append(" where id=" + Id.ToString());
            discussGroupModel model = new discussGroupModel();

            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            // Returns null when no row has that id; otherwise the first row is mapped.
            if (dt.Rows.Count > 0)
            {
                // A NULL id reads as an empty string and leaves the default. int.Parse throws on
                // any other non-numeric text.
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(dt.Rows[0]["id"].ToString());
                }
                model.createTime = dt.Rows[0]["createTime"].ToString();
                model.groupName = dt.Rows[0]["groupName"].ToString();
                model.naturalName = dt.Rows[0]["naturalName"].ToString();
                model.subject = dt.Rows[0]["subject"].ToString();
                model.desc = dt.Rows[0]["desc"].ToString();
                if (dt.Rows[0]["maxUsers"].ToString() != "")
                {
                    model.maxUsers = int.Parse(dt.Rows[0]["maxUsers"].ToString());
                }
                return model;
            }
            else
            {
                return null;
            }
        }
        /// <summary>
        /// 根据群组JID得到一个对象实体
        /// </summary>
        public discussGroupModel GetModel(string groupNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from discussGroup ");
            // groupNo is compared against groupName. With several matching rows only the first is
            // returned, and null is returned when there is none.
            strSql.Append(" where groupName='" + SqlText(groupNo) + "'");
            discussGroupModel model = new discussGroupModel();

            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(dt.Rows[0]["id"].ToString());
                }
                model.createTime = dt.Rows[0]["createTime"].ToString();
                model.groupName = dt.Rows[0]["groupName"].ToString();
                model.naturalName = dt.Rows[0]["naturalName"].ToString();
                model.subject = dt.Rows[0]["subject"].ToString();
                model.desc = dt.Rows[0]["desc"].ToString();
                if (dt.Rows[0]["maxUsers"].ToString() != "")
                {
                    model.maxUsers = int.Parse(dt.Rows[0]["maxUsers"].ToString());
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
            strSql.Append(" FROM discussGroup ");
            // strWhere is raw SQL appended after WHERE. An empty or blank string returns every
            // row, and null throws at Trim. Callers in this class pass text values through SqlText
            // before building it.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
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
            strSql.Append(" FROM discussGroup ");
            // Same result as GetList with an empty filter.
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles each single quote, for example x'y becomes x''y. Null is returned as null,
            // and the string concatenations append it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
