/*
 * Reads and writes rows of the usergroup SQLite table by building SQL text and passing it to
 * SQLiteHelper. Model text fields and name parameters pass through SqlText, which doubles single
 * quotes before they are placed inside quoted literals. The list methods build one statement per
 * model, run the whole batch through ExecuteSqlTran and report any exception as false. The
 * single-model methods run one statement directly. UpdateModel falls back to Insert when its
 * update matches nothing, and the read methods map columns back to UsergroupModel, turning the
 * RemoveTag integer into a bool.
 */
using System;
using System.Text;
using WelriLix.SQLite;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.Enum;
using WelriLix.Common.Common;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 群组表
    /// </summary>
    public class UsergroupDal
    {
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string SqlText(string value)
        {
            // Each single quote is doubled, so a value like it's becomes it''s and stays inside
            // its quoted literal. Null stays null, and string.Format then writes it as empty text.
            return value == null ? null : value.Replace("'", "''");
        }

        #region  BasicMethod

        /// <summary>
        /// 得到最大ID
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
            // The id is an int, so its text is digits with an optional minus sign and needs no
            // quotes.
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }


        /// <summary>
        /// 同步群组数据使用
        /// </summary>
        /// <param name="usergroupList"></param>
        public bool Insert(List<UsergroupModel> usergroupList)
        {
            // A null or empty list counts as success, and the database is not touched.
            if (usergroupList == null || usergroupList.Count == 0)
            {
                return true;
            }

            ArrayList al = new ArrayList();

            bool isSuccess = false;

            string sqlInsert = @"insert into usergroup(groupName,naturalName,subject,desc,maxUsers,createTime,RemoveTag,GroupType) 
                                values('{0}','{1}','{2}','{3}',{4},'{5}',{6},{7})";
            // Rows are added without checking for an existing groupName. UpdateOnly and
            // UpdateModel are the paths that match on groupName.
            foreach (UsergroupModel model in usergroupList)
            {
                // RemoveTag is stored as 1 when it is true and as 0 for any other value.
                int removeTag = (model.RemoveTag == true ? 1 : 0);
                // Text fields go inside quotes after SqlText, while MaxUsers, the tag and the
                // converted GroupType are written as bare values. For example, GroupName a'b,
                // MaxUsers 200 and RemoveTag false give values('a''b',...,200,...,0,...).
                string sql = string.Format(sqlInsert, SqlText(model.GroupName), SqlText(model.NaturalName), SqlText(model.Subject), SqlText(model.Desc), model.MaxUsers, SqlText(model.CreateTime), removeTag, GroupTypeConverter.ConvertToString(model.GroupType));

                al.Add(sql);
            }

            // ExecuteSqlTran receives all statements in one call. Any exception is caught and
            // turned into false, so callers only see the bool.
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
        /// 按群组名批量更新群组数据
        /// </summary>
        public bool UpdateOnly(List<UsergroupModel> usergroupList)
        {
            if (usergroupList == null || usergroupList.Count == 0)
            {
                return true;
            }

            ArrayList al = new ArrayList();

            bool isSuccess = false;
            int removeTag;
            // Each model becomes an update keyed on groupName. A model whose groupName has no row
            // changes nothing and is not inserted, unlike in UpdateModel.
            foreach (UsergroupModel model in usergroupList)
            {
                removeTag = (model.RemoveTag == true ? 1 : 0);
                // The placeholders are numbered out of order: {5} is the groupName in the where
                // clause, and {6} and {7} are the tag and the type. The argument list must keep
                // matching these indexes when columns are added.
                string sql = string.Format(@"update usergroup set createTime='{0}',
                            maxUsers={1},
                            naturalName='{2}',
                            subject='{3}',
                            desc='{4}',
                            RemoveTag={6},
                            GroupType={7} 
                            where groupName='{5}'", SqlText(model.CreateTime)
                        , model.MaxUsers
                        , SqlText(model.NaturalName)
                        , SqlText(model.Subject)
                        , SqlText(model.Desc)
                        , SqlText(model.GroupName)
                        , removeTag
                        , GroupTypeConverter.ConvertToString(model.GroupType));

                al.Add(sql);
            }

            // A failure anywhere in the batch shows up only as false; the exception itself is
            // discarded.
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
        /// Marks each listed group as removed by setting RemoveTag to 1, matched by groupName. Only
        /// GroupName is read from each model, and a null or empty list returns true.
        /// </summary>
        public bool UpdateRemoveTag(List<UsergroupModel> userGroupLst)
        {
            if (userGroupLst == null || userGroupLst.Count == 0)
            {
                return true;
            }

            ArrayList al = new ArrayList();

            bool isSuccess = false;
            string updateSql = @"update usergroup set RemoveTag=1 where groupName='{0}'";
            foreach (UsergroupModel model in userGroupLst)
            {
                al.Add(string.Format(updateSql, SqlText(model.GroupName)));
            }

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
        /// When version is 1, this rebuilds the table: it renames the old one, creates the new
        /// schema with GroupType defaulting to 0, copies the rows, then drops the old copy. All
        /// four steps go to ExecuteSqlTran in that order, and any other version does nothing.
        /// </summary>
        public void UpdateDbVersion(int version)
        {
            if (version == 1)
            {
                ArrayList al = new ArrayList();
                // Renaming first frees the name usergroup for the new definition and keeps the old
                // rows readable for the copy.
                al.Add("alter table usergroup rename to usergroupTemp");

                al.Add(@"CREATE TABLE usergroup ( 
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

                // The select reads RemoveTag and GroupType from the old table, so those columns
                // must already exist there. Copying id keeps each row's existing id instead of
                // letting AUTOINCREMENT assign a new one.
                al.Add(@"insert into usergroup(id,groupName,naturalName,subject,[desc],maxUsers,createTime,RemoveTag,GroupType)
                                select id,groupName,naturalName,subject,[desc],maxUsers,createTime,RemoveTag,GroupType from usergroupTemp");

                al.Add("drop table usergroupTemp");
                SQLiteHelper.ExecuteSqlTran(al);
            }
        }

        /// <summary>
        /// 主要适应于讨论组进行入群和离群之后的自动更新
        /// 更新群组最大人数，创建时间，不存在时插入
        /// </summary>
        /// <param name="model"></param>
        public void UpdateModel(UsergroupModel model)
        {
            int removeTag = (model.RemoveTag == true ? 1 : 0);
            // Every column except id is overwritten from the model. A model with RemoveTag false
            // therefore resets the row's tag to 0.
            string sql = string.Format(@"Update usergroup set
                naturalName='{0}',
                subject='{1}',
                desc='{2}',
                maxUsers={3},
                createTime='{4}',
                RemoveTag={5},
                GroupType={6} where groupName='{7}'", SqlText(model.NaturalName)
                        , SqlText(model.Subject)
                        , SqlText(model.Desc)
                        , model.MaxUsers
                        , SqlText(model.CreateTime)
                        , removeTag
                        , GroupTypeConverter.ConvertToString(model.GroupType)
                        , SqlText(model.GroupName));

            int nonQueryNum = SQLiteHelper.ExecuteNonQuery(sql);

            // A result of zero or less is taken to mean that no row has this groupName, so the
            // model is inserted instead. This makes the method an update-or-insert.
            if (nonQueryNum <= 0)
            {
                this.Insert(model);
            }

        }

        /// <summary>
        /// Builds the same single-row insert as the batch Insert, with the same column order and
        /// formatting, but runs it through ExecuteNonQuery instead of ExecuteSqlTran. No groupName
        /// check is made.
        /// </summary>
        public void Insert(UsergroupModel model)
        {
            int removeTag = (model.RemoveTag == true ? 1 : 0);

            string sql = string.Format(@"insert into usergroup(groupName,naturalName,subject,desc,maxUsers,createTime,RemoveTag,GroupType) 
                                values('{0}','{1}','{2}','{3}',{4},'{5}',{6},{7})", SqlText(model.GroupName), SqlText(model.NaturalName), SqlText(model.Subject), SqlText(model.Desc), model.MaxUsers, SqlText(model.CreateTime), removeTag, GroupTypeConverter.ConvertToString(model.GroupType));
            SQLiteHelper.ExecuteNonQuery(sql);
        }

        public void UpdateSubject(string groupName, string subject)
        {
            // {0} appears twice, so subject and naturalName both receive the new subject.
            string updateSql = @"update usergroup set subject='{0}',naturalName='{0}' where groupName='{1}'";

            SQLiteHelper.ExecuteNonQuery(string.Format(updateSql, SqlText(subject), SqlText(groupName)));

        }

        /// <summary>
        /// Writes 1 or 0 to the tag of the named group. A name with no row changes nothing.
        /// </summary>
        public void UpdateRemoveTag(string groupName, bool removeTag)
        {
            int tag = removeTag ? 1 : 0;
            string updateSql = @"update usergroup set removeTag={0} where groupName='{1}'";
            SQLiteHelper.ExecuteNonQuery(string.Format(updateSql, tag, SqlText(groupName)));
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public UsergroupModel GetModel(string groupNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from usergroup ");
            strSql.Append(" where groupName='" + SqlText(groupNo) + "'");

            UsergroupModel model = new UsergroupModel();
            // Only the first matching row is read. When no row has the name, the method returns
            // null and the model built above is discarded.
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0)
            {

                // A database null gives empty text from ToString, so this check keeps Int32.Parse
                // from failing on it. Non-numeric text would still throw.
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.Id = Int32.Parse(dt.Rows[0]["id"].ToString());
                }
                model.CreateTime = dt.Rows[0]["createTime"].ToString();
                model.GroupName = dt.Rows[0]["groupName"].ToString();
                model.NaturalName = dt.Rows[0]["naturalName"].ToString();
                model.Subject = dt.Rows[0]["subject"].ToString();
                model.Desc = dt.Rows[0]["desc"].ToString();

                if (dt.Rows[0]["maxUsers"].ToString() != "")
                {
                    model.MaxUsers = Int32.Parse(dt.Rows[0]["maxUsers"].ToString());
                }

                model.GroupType = GroupTypeConverter.ToEnum(dt.Rows[0]["GroupType"].ToString());

                int removeTag = 0;
                // TryParse leaves 0 for empty or non-numeric text, so a null tag reads as not
                // removed, and any nonzero number reads as removed.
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
        /// 查询当前用户对应的群组数据
        /// </summary>
        /// <returns></returns>
        public List<UsergroupModel> GetAllMode(GroupDbType type, int removeTag = 0)
        {
            // The converted type is compared as a bare value, the same way Insert writes it.
            string tValue = GroupTypeConverter.ConvertToString(type);

            string strSql = string.Empty;
            // removeTag chooses the filter: 0 returns only rows that are not removed, 1 only
            // removed rows, and any other value, such as 2, returns every row of the type.
            if (removeTag == 0)
            {
                strSql = string.Format("select * from usergroup where GroupType={0} and RemoveTag=0", tValue);
            }
            else if (removeTag == 1)
            {
                strSql = string.Format("select * from usergroup where GroupType={0} and RemoveTag=1", tValue);
            }
            else
            {
                strSql = string.Format("select * from usergroup where GroupType={0}", tValue);
            }

            DataTable dtGroup = SQLiteHelper.GetDataTable(strSql);
            return OrgDataSetToList(dtGroup);
        }

        /// <summary>
        /// Turns each row into a model. A null or empty table gives an empty list, never null.
        /// </summary>
        private List<UsergroupModel> OrgDataSetToList(DataTable dataTable)
        {
            List<UsergroupModel> returnList = new List<UsergroupModel>();

            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return returnList;
            }

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                UsergroupModel model = new UsergroupModel();

                // There is no empty check here, unlike in GetModel, so every row must carry an id.
                // The schema created in UpdateDbVersion makes id NOT NULL.
                model.Id = Convert.ToInt32(dataTable.Rows[i]["id"]);
                model.NaturalName = dataTable.Rows[i]["naturalName"].ToString();
                model.GroupName = dataTable.Rows[i]["groupName"].ToString();
                model.Subject = dataTable.Rows[i]["subject"].ToString();
                model.Desc = dataTable.Rows[i]["desc"].ToString();

                int maxUser = 0;
                // maxUsers falls back to 0 when it is empty or not a number.
                int.TryParse(dataTable.Rows[i]["maxUsers"].ToString(), out maxUser);
                model.MaxUsers = maxUser;

                model.CreateTime = dataTable.Rows[i]["createTime"].ToString();

                model.GroupType = GroupTypeConverter.ToEnum(dataTable.Rows[i]["GroupType"].ToString());

                int removeTag = 0;
                int.TryParse(dataTable.Rows[i]["RemoveTag"].ToString(), out removeTag);
                model.RemoveTag = (removeTag != 0);

                returnList.Add(model);
            }

            return returnList;
        }

        #endregion  BasicMethod
    }
}
