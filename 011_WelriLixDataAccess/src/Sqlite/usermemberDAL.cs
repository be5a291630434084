/*
 * Keeps group membership rows in the usermember SQLite table; each row pairs a groupName with a
 * member jid and a numeric role. SQL text is assembled by concatenation, with SqlText doubling
 * single quotes in text values, and run through SQLiteHelper. The single Insert first checks for
 * the same groupName and jid pair through GetList and skips duplicates. The list Insert and the
 * schema rebuild run as batches through ExecuteSqlTran. The membership checks and the conference
 * address list build full jids from MyXmppObject.ServerDNS, so that value must be set before they
 * are called.
 */
using System;
using System.Text;
using WelriLix.SQLite;
using WelriLix.DataAccess.XMPP;
using System.Collections;
using System.Data;
using System.Collections.Generic;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 群组成员
    /// </summary>
    public class usermemberDAL
    {
        public usermemberDAL()
        { }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // A null value stays null and is written as empty text by concatenation.
            return value == null ? null : value.Replace("'", "''");
        }

        #region  BasicMethod

        /// <summary>
        /// 得到最大ID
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
        /// 是否成功, 0:失败，1:成功
        /// </summary>
        public int Insert(UsermemberModel model)
        {
            // The pair of groupName and jid identifies a membership, so through this method a user
            // can join many groups but appears only once per group.
            string strWhere = "groupName='" + SqlText(model.GroupName) + "' and jid='" + SqlText(model.Jid) + "'";

            #region 当前不存在更新
            DataTable table = GetList(strWhere);
            if (table.Rows.Count == 0)
            {
                StringBuilder strSql2 = new StringBuilder();
                strSql2.Append("insert into usermember(");
                strSql2.Append("groupName,jid,role)");
                strSql2.Append(" values (");
                // UserRole is cast to int and stored as a bare number; GetModel maps it back
                // through GroupUserRoleConvert.ToEnum.
                strSql2.Append("'" + SqlText(model.GroupName) + "','" + SqlText(model.Jid) + "'," + ((int)model.UserRole).ToString() + ")");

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
        /// No duplicate check is made here, so pairs already present are inserted again. A null
        /// list throws at the foreach.
        /// </summary>
        public bool Insert(List<UsermemberModel> usermemberList)
        {
            ArrayList al = new ArrayList();

            bool isSuccess = false;
            foreach (UsermemberModel model in usermemberList)
            {
                StringBuilder strSql2 = new StringBuilder();
                strSql2.Append("insert into usermember(");
                strSql2.Append("groupName,jid,role)");
                strSql2.Append(" values (");
                strSql2.Append("'" + SqlText(model.GroupName) + "','" + SqlText(model.Jid) + "'," + ((int)model.UserRole).ToString() + ")");
                
                al.Add(strSql2.ToString());
            }

            // All inserts go through one ExecuteSqlTran call, and an exception becomes false.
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
        /// When version is 1, this rebuilds usermember. It renames the table, drops its two
        /// indexes, creates the new table, copies groupName, jid and role, then drops the old copy,
        /// all passed to ExecuteSqlTran in that order. Ids are not copied, unlike in the usergroup
        /// rebuild, so AUTOINCREMENT assigns new ones.
        /// </summary>
        public void UpdateDbVersion(int version)
        {
            if (version == 1)
            {
                ArrayList al = new ArrayList();
                al.Add("alter table usermember rename to usermemberTemp");
                // The indexes are dropped by name after the rename, and this method does not
                // create them again.
                al.Add("drop index idx_usermember_groupName");
                al.Add("drop index idx_usermember_id");

                al.Add(@"CREATE TABLE usermember ( 
                                    id        INTEGER     NOT NULL
                                                          PRIMARY KEY AUTOINCREMENT,
                                    groupName CHAR( 50 ),
                                    jid       CHAR( 50 ),
                                    role      INTEGER 
                                )");

                al.Add("insert into usermember(groupName,jid,role) select groupName,jid,role from usermemberTemp");

                al.Add("drop table usermemberTemp");

                SQLiteHelper.ExecuteSqlTran(al);
            }
        }



        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(UsermemberModel model)
        {
            // Matches by id and rewrites groupName, jid and role. Returns true only when the
            // helper reports more than zero rows.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update usermember set ");
            strSql.Append("groupName='" + SqlText(model.GroupName) + "',");
            strSql.Append("jid='" + SqlText(model.Jid) + "',");
            strSql.Append("role=" + ((int)model.UserRole).ToString() + " ");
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
            // A missing id returns true; false means the row was found but the delete reported no
            // rows.
            string strWhere = "id=" + id.ToString();
            
            #region 当前若存在记录则执行删除
            if (GetList(strWhere).Rows.Count != 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from usermember ");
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

            #region 当前若存在记录则执行删除
            // Removes every member of the named group in one statement. A group with no members
            // returns true.
            string str = "groupName='" + SqlText(groupName) + "'";
            if (GetList(str).Rows.Count != 0)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("delete from usermember ");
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
        /// Empties the table and returns false when it was already empty.
        /// </summary>
        public bool DeleteAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from usermember ");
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
        public UsermemberModel GetModel(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from usermember ");
            strSql.Append(" where id=" + Id.ToString());
            UsermemberModel model = new UsermemberModel();
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0)
            {

                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = Int32.Parse(dt.Rows[0]["id"].ToString());
                }
                model.GroupName = dt.Rows[0]["groupName"].ToString();
                model.Jid = dt.Rows[0]["jid"].ToString();
                // role is mapped only when it is not empty, so a null role leaves UserRole at the
                // model's default.
                if (dt.Rows[0]["role"].ToString() != "")
                {
                    model.UserRole = WelriLix.Common.Common.GroupUserRoleConvert.ToEnum(int.Parse(dt.Rows[0]["role"].ToString()));
                }
                return model;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 按条件查询数据
        /// </summary>
        public DataTable GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usermember ");
            // strWhere is appended as raw SQL, so callers supply quoted and escaped values. A
            // blank string returns every row, and a null one throws at Trim.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// 查询所有群组成员数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usermember ");
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// 获取所有成员
        /// </summary>
        /// <returns></returns>
        public List<string> GetAllFriendJID()
        {
            List<string> jidList = new List<string>();

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select distinct jid ");
            strSql.Append(" FROM usermember ");

            DataTable dTable = SQLiteHelper.GetDataTable(strSql.ToString());
            foreach (DataRow dr in dTable.Rows)
            {
                // distinct runs before the trimming, so two jids that differ only in surrounding
                // spaces both come back, trimmed to the same text.
                jidList.Add(dr["jid"].ToString().Trim());
            }

            return jidList;
        }

        public bool HasCurrentLoginUser(string groupName)
        {
            bool isTrue = true;

            // The jid is built from RegisterUser.UserName, an @ and ServerDNS; for user u on
            // server s it looks for jid u@s in the group. The method returns true when at least
            // one row matches.
            string strWhere = "groupName='" + SqlText(groupName) + "' and jid='" + SqlText(MyXmppObject.RegisterUser.UserName + "@" + MyXmppObject.ServerDNS) + "'";

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usermember ");
            // strWhere is never blank here, so the where clause is always appended.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataTable table = SQLiteHelper.GetDataTable(strSql.ToString());

            if (table.Rows.Count != 0)
            {
                isTrue = true;
            }
            else
            {
                isTrue = false;
            }

            return isTrue;
        }


        /// <summary>
        /// 查询当前用户对应的群组数据
        /// </summary>
        /// <returns></returns>
        public List<string> GetUserGroupAndMemeberFromJID()
        {
            List<string> jidList = new List<string>();

            DataTable dTable = this.GetAllList();
            foreach (DataRow dr in dTable.Rows)
            {
                jidList.Add(dr["groupName"].ToString().Trim() + "@conference." + MyXmppObject.ServerDNS + "/" + dr["jid"].ToString().Split('@')[0].ToString().Trim());
            }

            return jidList;
        }


        public bool HasExistGroupUser(string groupName, string userNo)
        {
            bool isTrue = true;

            // groupName is trimmed, and userNo gets an @ plus ServerDNS appended, so userNo must
            // be the bare user part. A null groupName throws at Trim.
            string strWhere = "groupName='" + SqlText(groupName.Trim()) + "' and jid='" + SqlText(userNo + "@" + MyXmppObject.ServerDNS) + "'";

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM usermember ");
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            DataTable table = SQLiteHelper.GetDataTable(strSql.ToString());

            if (table.Rows.Count != 0)
            {
                isTrue = true;
            }
            else
            {
                isTrue = false;
            }

            return isTrue;
        }
        #endregion  BasicMethod
    }
}
