/*
 * Reads and writes the usergroup table in SQLite by formatting SQL text and passing it to
 * SQLiteHelper. Text values go through SqlText, which doubles single quotes, before they are
 * placed inside quoted literals. MaxUsers, the RemoveTag flag (stored as 1 or 0) and GroupType are
 * written unquoted. Rows are addressed by groupName everywhere except Exists, which uses id. The
 * batch methods collect one statement per model, hand the list to ExecuteSqlTran and turn any
 * exception into false, while the other methods let exceptions propagate.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using System.Data;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Common.Common;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    public class UsergroupDal
    {
        /// <summary>
        /// 获取最大主键
        /// </summary>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("id", "usergroup");
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from usergroup");
            // Id is an int, so it is appended unquoted; SQLite matches the column name id
            // regardless of case.
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }
        /// <summary>
        /// 批量插入数据
        /// </summary>
        /// <param name="usergroupList"></param>
        /// <returns></returns>
        public bool Insert(List<UsergroupModel> usergroupList)
        {
            // A null or empty list counts as success without touching the database.
            if (usergroupList == null || usergroupList.Count == 0)
            {
                return true;
            }
            ArrayList arrayList = new ArrayList();
            bool flag = false;
            // Placeholders 0–3 and 5 sit inside quotes and receive SqlText values. Placeholders 4,
            // 6 and 7 are raw, so MaxUsers, the 0/1 flag and the GroupTypeConverter string are
            // written as they are.
            string strSql = @"insert into usergroup(groupName,naturalName,subject,desc,maxUsers,createTime,RemoveTag,GroupType) 
                                values('{0}','{1}','{2}','{3}',{4},'{5}',{6},{7})";
            foreach (var model in usergroupList)
            {
                // The bool is stored as an integer: true becomes 1 and false becomes 0.
                int RemoveTag = model.RemoveTag ? 1 : 0;
                string query = string.Format(strSql, SqlText(model.GroupName),
                    SqlText(model.NaturalName), SqlText(model.Subject), SqlText(model.Desc), model.MaxUsers, SqlText(model.CreateTime), RemoveTag,
                    GroupTypeConverter.ConvertToString(model.GroupType));

                arrayList.Add(query);
            }
            // All statements are passed in one call. Any exception is swallowed and reported only
            // as a false return, with no detail kept.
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
        /// 批量更新数据
        /// </summary>
        /// <param name="usergroupList"></param>
        /// <returns></returns>
        public bool UpdateOnly(List<UsergroupModel> usergroupList)
        {
            // Same empty-list shortcut as Insert: nothing runs and true is returned.
            if (usergroupList == null || usergroupList.Count == 0)
            {
                return true;
            }
            ArrayList arrayList = new ArrayList();
            bool flag = false;
            foreach (var model in usergroupList)
            {
                var removeTag = model.RemoveTag ? 1 : 0;

                // The placeholders are out of argument order: {5} is GroupName in the WHERE
                // clause, and {6} and {7} are the flag and GroupType. Rows are matched by
                // groupName. A model with no matching row changes nothing and is not inserted,
                // unlike in UpdateModel, and the call still returns true.
                string query = string.Format(
@"update usergroup set createTime='{0}',
                            maxUsers={1},
                            naturalName='{2}',
                            subject='{3}',
                            desc='{4}',
                            RemoveTag={6},
                            GroupType={7} 
                            where groupName='{5}'", SqlText(model.CreateTime),
                    model.MaxUsers, SqlText(model.NaturalName), SqlText(model.Subject), SqlText(model.Desc), SqlText(model.GroupName), removeTag,
                    GroupTypeConverter.ConvertToString(model.GroupType));

                arrayList.Add(query);
            }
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
        /// 批量删除组,即设置删除标记为true
        /// </summary>
        /// <param name="userGroupLst"></param>
        /// <returns></returns>
        public bool  UpdateRemoveTag(List<UsergroupModel> userGroupLst)
        {
            if (userGroupLst == null||userGroupLst.Count==0)
            {
                return true;
            }

            ArrayList arrayList = new ArrayList();
            bool flag = false;

            // Only RemoveTag is set, to 1, for each groupName. The rows stay in the table with
            // their other columns untouched, so GetAllMode still returns them when removeTag is 1
            // or any value other than 0.
            string query = @"update usergroup set RemoveTag=1 where groupName='{0}'";
            foreach (var model in userGroupLst)
            {
                arrayList.Add(string.Format(query, SqlText(model.GroupName)));
            }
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
                        // The table is recreated with RemoveTag and GroupType columns, and the
                        // old rows are copied into it.
                        arrayList.Add("alter table usergroup rename to usergroupTemp");
                        // desc is bracketed because DESC is an SQL keyword. GroupType defaults to
                        // 0 for rows written without it.
                        arrayList.Add(@"CREATE TABLE usergroup ( 
                                    id          INTEGER        NOT NULL
                                    PRIMARY KEY AUTOINCREMENT,
                                    groupName   CHAR( 50 ),
                                    naturalName CHAR( 100 ),
                                    subject     CHAR( 100 ),
                                    [desc]      CHAR( 100 ),
                                    maxUsers    INTEGER( 10 ),
                                    createTime  CHAR( 50 ),
                                    RemoveTag INTEGER,
                                    GroupType INTEGER DEFAULT 0
                                )");
                        // id is copied explicitly, so every row keeps its original key after the
                        // rebuild.
                        arrayList.Add(@"insert into usergroup(id,groupName,naturalName,subject,[desc],maxUsers,createTime,RemoveTag,GroupType)
                                select id,groupName,naturalName,subject,[desc],maxUsers,createTime,RemoveTag,GroupType from usergroupTemp");
                        arrayList.Add("drop table usergroupTemp");
                        // The rename, create, copy and drop run as one list, in that order. The
                        // old table has to be renamed first so the new one can take the name
                        // usergroup.
                        SQLiteHelper.ExecuteSqlTran(arrayList);
                    }
                    break;
            }
        }

        /// <summary>
        /// 更新或添加一条数据
        /// </summary>
        public void UpdateModel(UsergroupModel model)
        {
            var removeTag = model.RemoveTag ? 1 : 0;
            int rows = SQLiteHelper.ExecuteNonQuery(string.Format(@"Update usergroup set
                naturalName='{0}',
                subject='{1}',
                desc='{2}',
                maxUsers={3},
                createTime='{4}',
                RemoveTag={5},
                GroupType={6} where groupName='{7}'",
                        SqlText(model.NaturalName), SqlText(model.Subject), SqlText(model.Desc),
                        model.MaxUsers, SqlText(model.CreateTime), removeTag, GroupTypeConverter.ConvertToString(model.GroupType), SqlText(model.GroupName)));
            // When the UPDATE matched no groupName, the model is inserted instead, which gives
            // update-or-insert. If several rows share the name, all of them are updated.
            if (rows <= 0)
            {
                Insert(model);
            }
        }

        /// <summary>
        /// Writes one row without checking for an existing groupName, so calling it twice stores
        /// two rows. UpdateModel calls it only after an update that matched zero rows.
        /// </summary>
        public void Insert(UsergroupModel model)
        {
            var removeTag = model.RemoveTag ? 1 : 0;
            SQLiteHelper.ExecuteNonQuery(string.Format(@"insert into usergroup(groupName,naturalName,subject,desc,maxUsers,createTime,RemoveTag,GroupType) 
                                values('{0}','{1}','{2}','{3}',{4},'{5}',{6},{7})",
                SqlText(model.GroupName),
                SqlText(model.NaturalName), SqlText(model.Subject), SqlText(model.Desc), model.MaxUsers, SqlText(model.CreateTime), removeTag, GroupTypeConverter.ConvertToString(model.GroupType)));
        }

        /// <summary>
        /// 更新群名称
        /// </summary>
        public void UpdateSubject(string groupName, string subject)
        {
            // {0} is used twice, so subject and naturalName both receive the new value.
            SQLiteHelper.ExecuteNonQuery(string.Format(@"update usergroup set subject='{0}',naturalName='{0}' where groupName='{1}'", SqlText(subject), SqlText(groupName)));
        }

        /// <summary>
        /// 更改删除标记
        /// </summary>
        public void UpdateRemoveTag(string groupName, bool removeTag)
        {
            var removeTag2 = removeTag ? 1 : 0;
            // Unlike the batch overload, this can also clear the flag: false writes 0.
            SQLiteHelper.ExecuteNonQuery(string.Format(@"update usergroup set removeTag={0} where groupName='{1}'", removeTag2, SqlText(groupName)));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public UsergroupModel GetModel(string groupNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from usergroup ");
            // groupNo is compared against the groupName column.
            strSql.Append(" where groupName='" + SqlText(groupNo) + "'");
            UsergroupModel model = new UsergroupModel();

            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            // Returns null when no row matches. When several rows match, only the first is read.
            if (dt.Rows.Count > 0)
            {
                // A NULL id reads back as an empty string through ToString, so this check leaves
                // Id at its default instead of failing in int.Parse. Other non-numeric text would
                // still throw.
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.Id = int.Parse(dt.Rows[0]["id"].ToString());
                }
                model.CreateTime = dt.Rows[0]["createTime"].ToString();
                model.GroupName = dt.Rows[0]["groupName"].ToString();
                model.NaturalName = dt.Rows[0]["naturalName"].ToString();
                model.Subject = dt.Rows[0]["subject"].ToString();
                model.Desc = dt.Rows[0]["desc"].ToString();
                if (dt.Rows[0]["maxUsers"].ToString() != "")
                {
                    model.MaxUsers = int.Parse(dt.Rows[0]["maxUsers"].ToString());
                }

                model.GroupType = GroupTypeConverter.ToEnum(dt.Rows[0]["GroupType"].ToString());

                int removeTag = 0;
                // TryParse leaves 0 on empty or non-numeric text, so such rows read as not
                // removed. Any non-zero number means removed.
                int.TryParse(dt.Rows[0]["RemoveTag"].ToString(), out removeTag);
                model.RemoveTag = (removeTag != 0);
                return model;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取所有群（permanent/temprorary）
        /// </summary>
        /// <param name="type">群类型，长期或临时</param>
        public List<UsergroupModel> GetAllMode(PlainObject.Enum.GroupDbType type, int removeTag = 0)
        {
            string strType = GroupTypeConverter.ConvertToString(type);
            string strSql = String.Empty;
            // removeTag selects the filter: 0 returns only groups that are not removed, 1 returns
            // only removed ones, and any other value, for example -1 or 2, returns both.
            if (removeTag == 0)
            {
                strSql = String.Format("select * from usergroup where GroupType={0} and RemoveTag=0", strType);
            }
            else if (removeTag == 1)
            {
                strSql = String.Format("select * from usergroup where GroupType={0} and RemoveTag=1", strType);
            }
            else
            {
                strSql = String.Format("select * from usergroup where GroupType={0}", strType);
            }
            DataTable dataTable = SQLiteHelper.GetDataTable(strSql);
            return OrgDataSetToList(dataTable);
        }

        private List<UsergroupModel> OrgDataSetToList(DataTable dataTable)
        {
            List<UsergroupModel> modelList = new List<UsergroupModel>();
            // Null or empty input gives an empty list, never null, so callers can iterate without
            // checks.
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return modelList;
            }
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                UsergroupModel model = new UsergroupModel();
                // There is no empty-value guard here, unlike in GetModel. The id column is NOT
                // NULL in the table that UpdateDbVersion creates.
                model.Id = Convert.ToInt32(dataTable.Rows[i]["id"]);
                model.NaturalName = dataTable.Rows[i]["naturalName"].ToString();
                model.GroupName = dataTable.Rows[i]["groupName"].ToString();
                model.Subject = dataTable.Rows[i]["subject"].ToString();
                model.Desc = dataTable.Rows[i]["desc"].ToString();
                int maxUsers = 0;
                // maxUsers falls back to 0 when it is empty or non-numeric, whereas GetModel would
                // throw on non-numeric text.
                int.TryParse(dataTable.Rows[i]["maxUsers"].ToString(), out maxUsers);
                model.MaxUsers = maxUsers;
                model.CreateTime = dataTable.Rows[i]["createTime"].ToString();
                model.GroupType = GroupTypeConverter.ToEnum(dataTable.Rows[i]["GroupType"].ToString());

                int removeTag = 0;
                int.TryParse(dataTable.Rows[i]["RemoveTag"].ToString(), out removeTag);
                model.RemoveTag = removeTag == 0 ? false : true;
                modelList.Add(model);
            }
            return modelList;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Each single quote becomes two, for example a'b becomes a''b, which keeps the quote
            // inside a quoted SQL literal. Null stays null, and string.Format then renders it as
            // empty text.
            return value == null ? null : value.Replace("'", "''");
        }

    }
}
