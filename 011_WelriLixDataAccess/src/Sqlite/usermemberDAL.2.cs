/*
 * Stores group membership rows, each a groupName, a jid and a role, in the usermember table of
 * SQLite, building SQL text and running it through SQLiteHelper. Insert and the two membership
 * checks identify a member by the pair of groupName and jid, while Update, GetModel and
 * Delete(int) use id. Several methods combine stored rows with MyXmppObject's user name and
 * ServerDNS to form full addresses, so that state has to be set before they are called. Role is
 * stored as the integer value of UserRole and read back through GroupUserRoleConvert.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Common.Common;
using WelriLix.DataAccess.XMPP;
using WelriLix.PlainObject.Enum;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    public class usermemberDAL
    {
        /// <summary>
        /// 获取最大主键
        /// </summary>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("id", "usermember");
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from usermember");
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Insert(UsermemberModel model)
        {
            // A membership is a groupName and jid pair. The insert happens only when that pair is
            // not stored yet; otherwise 1 is returned with no write.
            string strWhere = "groupName='" + SqlText(model.GroupName) + "' and jid='" + SqlText(model.Jid) + "'";
            if (GetList(strWhere).Rows.Count == 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into usermember(");
                strSql.Append("groupName,jid,role)");
                strSql.Append(" values (");
                // The role enum is cast to int and appended unquoted.
                strSql.Append("'" + SqlText(model.GroupName) + "','" + SqlText(model.Jid) + "'," + ((int)model.UserRole).ToString() + ")");
                // The ExecuteNonQuery result goes into obj. A null yields 1; otherwise its int
                // value is returned.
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
        /// <param name="usermemberList"></param>
        /// <returns></returns>
        public bool Insert(List<UsermemberModel> usermemberList)
        {
            // Unlike the single insert, pairs are not checked here, so an already stored member
            // gets a second row. A null list throws before the try.
            ArrayList arrayList = new ArrayList();
            bool flag = false;
            foreach (var model in usermemberList)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into usermember(");
                strSql.Append("groupName,jid,role)");
                strSql.Append(" values (");
                strSql.Append("'" + SqlText(model.GroupName) + "','" + SqlText(model.Jid) + "'," + ((int)model.UserRole).ToString() + ")");
                arrayList.Add(strSql.ToString());
            }
            // Exceptions from ExecuteSqlTran turn into false.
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
        /// 数据库升级
        /// </summary>
        public void UpdateDbVersion(int version)
        {
            // Only version 1 has steps; any other number does nothing.
            switch (version)
            {
                case 1:
                    {
                        ArrayList arrayList = new ArrayList();
                        // The old table is renamed first so the new one can be created under the
                        // original name.
                        arrayList.Add("alter table usermember rename to usermemberTemp");
                        // Both indexes are dropped by name before the rebuild, and the new table
                        // is created without them.
                        arrayList.Add(@"drop index idx_usermember_groupName");
                        arrayList.Add(@"drop index idx_usermember_id");
                        arrayList.Add(@"CREATE TABLE usermember ( 
                                    id        INTEGER     NOT NULL
                                                          PRIMARY KEY AUTOINCREMENT,
                                    groupName CHAR( 50 ),
                                    jid       CHAR( 50 ),
                                    role      INTEGER 
                                )");
                        // id is not copied, so the new table assigns ids afresh in copy order.
                        arrayList.Add("insert into usermember(groupName,jid,role) select groupName,jid,role from usermemberTemp");
                        arrayList.Add("drop table usermemberTemp");
                        // All six statements go to ExecuteSqlTran in one list, and exceptions are
                        // not caught here.
                        SQLiteHelper.ExecuteSqlTran(arrayList);
                    }
                    break;
            }
        }
        
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(UsermemberModel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update usermember set ");
            strSql.Append("groupName='" + SqlText(model.GroupName) + "',");
            strSql.Append("jid='" + SqlText(model.Jid) + "',");
            strSql.Append("role=" + ((int)model.UserRole).ToString() + " ");
            // All three columns are overwritten for the row with model.id. The method returns
            // false when no row had that id.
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
            // An id that is not stored returns true without running the DELETE.
            if (GetList(strWhere).Rows.Count != 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from usermember ");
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
        /// 通过组名，删除组成员
        /// </summary>
        public bool Delete(string groupName)
        {
            // Removes every member of the group. A group with no members still returns true.
            string strWhere = "groupName='" + SqlText(groupName) + "'";
            if (GetList(strWhere).Rows.Count != 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from usermember ");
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
            strSql.Append("delete from usermember ");
            // Returns false when the table was already empty.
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
        public UsermemberModel GetModel(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from usermember ");
            strSql.Append(" where id=" + Id.ToString());
            UsermemberModel model = new UsermemberModel();

            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            // Returns null when the id is absent.
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(dt.Rows[0]["id"].ToString());
                }
                model.GroupName = dt.Rows[0]["groupName"].ToString();
                model.Jid = dt.Rows[0]["jid"].ToString();
                // An empty role leaves UserRole at its default. Otherwise the stored int is mapped
                // back by GroupUserRoleConvert.ToEnum, and non-numeric text throws in int.Parse.
                if (dt.Rows[0]["role"].ToString() != "")
                {
                    model.UserRole = GroupUserRoleConvert.ToEnum(
                        int.Parse(dt.Rows[0]["role"].ToString()));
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
            strSql.Append(" FROM usermember ");
            // strWhere is raw SQL appended after WHERE. A blank string selects all rows, and null
            // throws at Trim.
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
            strSql.Append(" FROM usermember ");
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// 获取所有好友JID列表
        /// </summary>
        public List<string> GetAllFriendJID()
        {
            List<string> relist = new List<string>();

            StringBuilder strSql = new StringBuilder();
            // distinct works across all groups, so a jid stored in several groups is listed once.
            // Trimming happens after the query.
            strSql.Append("select distinct jid ");
            strSql.Append(" FROM usermember ");
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            foreach (DataRow row in dt.Rows)
            {
                relist.Add(row["jid"].ToString().Trim());
            }

            return relist;
        }

        /// <summary>
        ///  判断是否存在当前登录用户(创建群以及加入群时调用) 
        /// </summary>
        /// <param name="groupName">群组名称</param>
        /// <returns>true:存在,false:不存在</returns>
        public bool HasCurrentLoginUser(string groupName)
        {
            bool is_return_true = true;
            // The jid is built as the user name, '@' and ServerDNS, so u1 and host give u1@host.
            // MyXmppObject.RegisterUser must be set, or reading UserName throws.
            string strWhere = "groupName='" + SqlText(groupName) + "' and jid='" + SqlText(MyXmppObject.RegisterUser.UserName + "@" + MyXmppObject.ServerDNS) + "'";
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * " );
            strSql.Append(" FROM usermember ");
            // strWhere is never blank here, so the WHERE clause is always appended.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }

            // Returns true when at least one matching row exists.
            if (SQLiteHelper.GetDataTable(strSql.ToString()).Rows.Count != 0)
            {
                is_return_true = true;
            }
            else
            {
                is_return_true = false;
            }

            return is_return_true;
        }

        /// <summary>
        /// 获取组名和成员JID格式列表
        /// </summary>
        public List<string> GetUserGroupAndMemeberFromJID()
        {
            List<string> relist = new List<string>();

            // Reads every membership row, with no group filter.
            DataTable dt = this.GetAllList();

            foreach (DataRow row in dt.Rows)
            {
                relist.Add(row["groupName"].ToString().Trim() + "@conference." + MyXmppObject.ServerDNS + "/" + row["jid"].ToString().Split('@')[0].ToString().Trim());
            }

            return relist;
        }
      

        /// <summary>
        /// 判断指定群组是否已经存在该成员
        /// </summary>
        /// <param name="groupName">群组名称</param>
        /// <param name="userNo">成员名称</param>
        /// <returns></returns>
        public bool HasExistGroupUser(string groupName, string userNo)
        {
            bool is_return_true = true;
            // groupName is trimmed, so a null groupName throws. userNo is a bare user name that
            // gets '@' and ServerDNS appended, so u2 becomes u2@host.
            string strWhere = "groupName='" + SqlText(groupName.Trim()) + "' and jid='" + SqlText(userNo + "@" + MyXmppObject.ServerDNS) + "'";
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usermember ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }

            if (SQLiteHelper.GetDataTable(strSql.ToString()).Rows.Count != 0)
            {
                is_return_true = true;
            }
            else
            {
                is_return_true = false;
            }

            return is_return_true;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Doubles single quotes, for example p'q becomes p''q. Null passes through and
            // concatenates as empty text.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
