/*
 * Reads and writes rows of the SQLite table organiztion by building SQL text and passing it to
 * SQLiteHelper, mapping rows to organiztionModel or Org objects and back. String fields go through
 * EscapeSql, which doubles single quotes, before being placed between quotes, while numbers are
 * concatenated unquoted. Batch methods collect one statement per item into an ArrayList and hand
 * it to SQLiteHelper.ExecuteSqlTran in a single call, turning any exception into a false result;
 * the remaining methods catch nothing. Updates find rows by OrgNo, while Delete and GetModel use
 * the id column. UpdateDbVersion(1) rebuilds the table with an AUTOINCREMENT id, which every
 * insert here leaves for the database to assign.
 */
using System;
using System.Data;
using System.Text;
using WelriLix.SQLite;
using System.Collections.Generic;

using WelriLix.Common.Receive;
namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 数据访问类:organiztion
    /// </summary>
    public class OrganizationDAL
    {
        public OrganizationDAL()
        { }
        #region  BasicMethod

        /// <summary>
        /// 得到最大ID
        /// </summary>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("id", "organiztion");
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists()
        {
            // Takes no key: count(OrdId) runs over the whole table and counts only rows whose
            // OrdId is not NULL, so the result depends on the table as a whole rather than on one
            // record; SQLiteHelper.Exists turns that count query into the bool.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(OrdId) from organiztion");
            return SQLiteHelper.Exists(strSql.ToString());
        }


        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Insert(WelriLix.PlainObject.Sqlite.organiztionModel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into organiztion(");
            strSql.Append("OrdId,OrgType,OrgNo,OrgName,ParentOrgNo,Profile,RemoveTag,CreateTime,ModifyTime)");
            strSql.Append(" values (");
            // The values follow the column list above one to one, with OrdId first. Strings are
            // quoted after EscapeSql, so an OrgName of a'b becomes 'a''b'. A null string
            // concatenates as nothing and gives '' (an empty string, not NULL). Numbers, including
            // the double OrdId, go in unquoted.
            strSql.Append("" + model.OrdId + "," + model.OrgType.ToString() + ",'" + EscapeSql(model.OrgNo) + "','" + EscapeSql(model.OrgName) + "','" + EscapeSql(model.ParentOrgNo) + "','" + EscapeSql(model.Profile) + "'," + model.RemoveTag.ToString() + "," + model.CreateTime.ToString() + "," + model.ModifyTime.ToString() + ")");

            // The number returned is the helper's ExecuteNonQuery result converted with
            // Convert.ToInt32, and a null result is reported as 1.
            int id = 0;
            object obj = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            if (obj == null)
            {
                id = 1;
            }
            else
            {
                id = Convert.ToInt32(obj);
            }
            return id;
        }

        /// <summary>
        /// A null or empty list counts as success and runs no SQL. Otherwise it returns true only
        /// when ExecuteSqlTran returns without throwing.
        /// </summary>
        public bool Insert(System.Collections.Generic.List<WelriLix.Common.Receive.Org> orgList)
        {
            if (orgList == null || orgList.Count == 0)
            {
                return true;
            }
            
            bool success = false;

            System.Collections.ArrayList siExists = new System.Collections.ArrayList();
            foreach (Org org in orgList)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into organiztion(");
                // This column order differs from the single-row Insert, with OrgType first. The
                // value list below follows it position by position, so a new column has to be
                // added at the same place in both.
                strSql.Append("OrgType,CreateTime,RemoveTag,OrdId,OrgNo,OrgName,ModifyTime,ParentOrgNo,Profile)");
                strSql.Append(" values (");
                strSql.Append("" + org.OrgType.ToString() + "," + org.CreateTime.ToString() + "," + org.RemoveTag.ToString() + "," + org.OrdId + ",'" + EscapeSql(org.OrgNo) + "','" + EscapeSql(org.OrgName) + "'," + org.ModifyTime.ToString() + ",'" + EscapeSql(org.ParentOrgNo) + "','" + EscapeSql(org.Profile) + "')");

                siExists.Add(strSql.ToString());
            }

            // Any exception from the batch is swallowed and becomes false, so the caller learns
            // only that the batch failed, not which statement failed.
            try
            {
                SQLiteHelper.ExecuteSqlTran(siExists);
                success = true;
            }
            catch
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// 更新某字段值 只更新removeTag值
        /// </summary>
        /// <param name="lstOrg"></param>
        public bool UpdateRemoveTag(System.Collections.Generic.List<Org> lstOrg)
        {
            if (lstOrg == null || lstOrg.Count == 0)
            {
                return true;
            }

            // Example: RemoveTag 1 and OrgNo a'b give update organiztion set RemoveTag=1 where
            // OrgNo='a''b'. Every row sharing that OrgNo changes. An OrgNo with no row matches
            // nothing, which is not an SQL error, so it does not turn the batch result false.
            string strSql = @"update organiztion set RemoveTag={0} where OrgNo='{1}'";

            bool success = false;

            System.Collections.ArrayList lstSql = new System.Collections.ArrayList();

            foreach (Org org in lstOrg)
            {
                string result = string.Format(strSql, org.RemoveTag, EscapeSql(org.OrgNo));
                lstSql.Add(result);
            }

            try
            {
                SQLiteHelper.ExecuteSqlTran(lstSql);
                success = true;
            }
            catch
            {
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Runs the same statement for one OrgNo directly through ExecuteNonQuery. It returns
        /// nothing and catches nothing, so errors reach the caller.
        /// </summary>
        public void UpdateRemoveTag(string orgNo, int removeTag)
        {
            SQLiteHelper.ExecuteNonQuery(string.Format("update organiztion set RemoveTag={0} where OrgNo='{1}'", removeTag, EscapeSql(orgNo)));
        }

        /// <summary>
        /// Upgrade to version 1 recreates the table with an AUTOINCREMENT id and copies the rows of
        /// the old table into it before dropping it.
        /// </summary>
        public void UpdateDbVersion(int version)
        {
            if (version == 1)
            {
                // Order matters here. The rename frees the name organiztion for the new table, and
                // the copy must run before organiztionTemp is dropped. SQLite keeps indexes
                // attached to a renamed table under their old names, so the three drop index
                // statements remove them from organiztionTemp. Each of those indexes must exist,
                // since none uses IF EXISTS. The copy names id explicitly, so existing ids are
                // kept and later AUTOINCREMENT ids continue above the largest one.
                SQLiteHelper.ExecuteSqlTran(new System.Collections.ArrayList()
                {
                    @"alter table organiztion rename to organiztionTemp",
                    @"drop index idx_organiztion_OrgName",
                    @"drop index idx_organiztion_OrgNo",
                    @"drop index idx_organiztion_ParentOrgNo",
                    @"CREATE TABLE organiztion ( 
                                    id          INTEGER     NOT NULL
                                                            PRIMARY KEY AUTOINCREMENT,
                                    OrgType     INTEGER,
                                    CreateTime  INTEGER,
                                    RemoveTag   INTEGER,
                                    OrdId       NUMERIC,
                                    OrgNo       CHAR( 50 ),
                                    OrgName     CHAR( 100 ),
                                    ModifyTime  INTEGER,
                                    ParentOrgNo CHAR( 50 ),
                                    Profile     CHAR( 50 ) 
                                )",
                    @"insert into organiztion(id,OrgType,CreateTime,RemoveTag,OrdId,OrgNo,OrgName,ModifyTime,ParentOrgNo,Profile) select id,OrgType,CreateTime,RemoveTag,OrdId,OrgNo,OrgName,ModifyTime,ParentOrgNo,Profile from organiztionTemp",
                    @"drop table organiztionTemp"
                });
            }
        }

        /// <summary>
        /// 更新数据，不存在时插入
        /// </summary>
        public void Update(System.Collections.Generic.List<WelriLix.Common.Receive.Org> orgs)
        {
            // Upsert keyed by OrgNo. One StringBuilder is cleared and reused for each statement.
            // orgs must not be null, because the foreach dereferences it, unlike the batch methods
            // that accept null.
            StringBuilder strSql = new StringBuilder();
            foreach (WelriLix.Common.Receive.Org model in orgs)
            {
                strSql.Clear();
                strSql.Append("update organiztion set ");
                strSql.Append("OrgType=" + model.OrgType.ToString() + ",");
                strSql.Append("CreateTime=" + model.CreateTime.ToString() + ",");
                strSql.Append("RemoveTag=" + model.RemoveTag.ToString() + ",");
                strSql.Append("OrdId=" + model.OrdId.ToString() + ",");
                strSql.Append("OrgName='" + EscapeSql(model.OrgName) + "',");
                strSql.Append("ModifyTime=" + model.ModifyTime.ToString() + ",");
                strSql.Append("ParentOrgNo='" + EscapeSql(model.ParentOrgNo) + "',");
                strSql.Append("Profile='" + EscapeSql(model.Profile) + "' ");
                strSql.Append(" where OrgNo='" + EscapeSql(model.OrgNo) + "' ");
                int rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
                // A result of zero or less is taken to mean that no row had this OrgNo, so the
                // same values are inserted instead. Each update and each insert is a separate
                // ExecuteNonQuery call, and any exception propagates.
                if (rows <=0)
                {
                    strSql.Clear();
                    strSql.Append("insert into organiztion(");
                    strSql.Append("OrgType,CreateTime,RemoveTag,OrdId,OrgNo,OrgName,ModifyTime,ParentOrgNo,Profile)");
                    strSql.Append(" values (");
                    strSql.Append("" + model.OrgType.ToString() + "," + model.CreateTime.ToString() + "," + model.RemoveTag.ToString() + "," + model.OrdId.ToString() + ",'" + EscapeSql(model.OrgNo) + "','" + EscapeSql(model.OrgName) + "'," + model.ModifyTime.ToString() + ",'" + EscapeSql(model.ParentOrgNo) + "','" + EscapeSql(model.Profile) + "')");

                    SQLiteHelper.ExecuteNonQuery(strSql.ToString());
                }
            }
        }

        /// <summary>
        /// 只更新
        /// </summary>
        /// <param name="lstOrg"></param>
        public bool UpdateOlny(System.Collections.Generic.List<Org> lstOrg)
        {
            if (lstOrg == null || lstOrg.Count == 0)
            {
                return true;
            }

            // Placeholders {0} to {7} fill the SET list and {8} fills the OrgNo key, matching the
            // argument order below. The string fields are quoted in the template and escaped in
            // the arguments. Unlike Update, an OrgNo with no row is left out and nothing is
            // inserted.
            string strSql = @"update organiztion set OrgType={0},CreateTime={1},RemoveTag={2},OrdId={3},OrgName='{4}',ModifyTime={5},ParentOrgNo='{6}',Profile='{7}' where OrgNo='{8}'";

            bool success = false;

            System.Collections.ArrayList lstSql = new System.Collections.ArrayList();

            foreach (Org org in lstOrg)
            {
                string result = string.Format(strSql, org.OrgType, org.CreateTime, org.RemoveTag, org.OrdId, EscapeSql(org.OrgName), org.ModifyTime, EscapeSql(org.ParentOrgNo), EscapeSql(org.Profile), EscapeSql(org.OrgNo));
                lstSql.Add(result);
            }

            try
            {
                SQLiteHelper.ExecuteSqlTran(lstSql);
                success = true;
            }
            catch
            {
                success = false;
            }

            return success;
        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int id)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from organiztion ");
            // SQLite column names are case-insensitive, so Id matches the id column. The result is
            // true only when the helper reports more than zero rows.
            strSql.Append(" where Id=" + id.ToString());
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
        /// 删除全部数据
        /// </summary>
        public bool DeleteAllList()
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from organiztion ");
            // Clearing an already empty table returns false even though the delete ran.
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
        public WelriLix.PlainObject.Sqlite.organiztionModel GetModel(int Id)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("select Id,OrdId,OrgType,OrgNo,OrgName,ParentOrgNo,Profile,RemoveTag,CreateTime,ModifyTime from organiztion ");
            strSql.Append(" where Id=" + Id.ToString());
            WelriLix.PlainObject.Sqlite.organiztionModel model = new WelriLix.PlainObject.Sqlite.organiztionModel();
            // Only the first row is mapped. For a NULL column, ToString on DBNull gives an empty
            // string, so the checks below skip Parse and leave the model's default value. Text
            // columns receive an empty string instead of NULL.
            DataTable ds = SQLiteHelper.GetDataTable(strSql.ToString());
            if (ds.Rows.Count > 0)
            {

                // The check reads Id and the assignment reads id. DataRow lookup by name falls
                // back to a case-insensitive match, so both reach the same column.
                if (ds.Rows[0]["Id"].ToString() != "")
                {
                    model.id = int.Parse(ds.Rows[0]["id"].ToString());
                }
                if (ds.Rows[0]["OrdId"].ToString() != "")
                {
                    model.OrdId = double.Parse(ds.Rows[0]["OrdId"].ToString());
                }
                if (ds.Rows[0]["OrgType"].ToString() != "")
                {
                    model.OrgType = int.Parse(ds.Rows[0]["OrgType"].ToString());
                }
                model.OrgNo = ds.Rows[0]["OrgNo"].ToString();
                model.OrgName = ds.Rows[0]["OrgName"].ToString();
                model.ParentOrgNo = ds.Rows[0]["ParentOrgNo"].ToString();
                model.Profile = ds.Rows[0]["Profile"].ToString();
                if (ds.Rows[0]["RemoveTag"].ToString() != "")
                {
                    model.RemoveTag = int.Parse(ds.Rows[0]["RemoveTag"].ToString());
                }
                if (ds.Rows[0]["CreateTime"].ToString() != "")
                {
                    model.CreateTime = long.Parse(ds.Rows[0]["CreateTime"].ToString());
                }
                if (ds.Rows[0]["ModifyTime"].ToString() != "")
                {
                    model.ModifyTime = long.Parse(ds.Rows[0]["ModifyTime"].ToString());
                }
                return model;
            }
            else
            {
                // When no row has this id, the result is null rather than an empty model.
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
            strSql.Append(" FROM organiztion ");
            // strWhere is inserted verbatim after where, so it must be a complete SQL condition
            // such as OrgNo='x'. A blank or whitespace value returns all rows, and a null value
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
            strSql.Append(" FROM organiztion ");
            // Returns every row, including those with a nonzero RemoveTag. The relative table's
            // GetAllList, by contrast, filters on removeTag=0.
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }
        #endregion  BasicMethod

        /// <summary>
        /// 将机构表中查询到的 DataSet转化机构列表
        /// </summary>
        /// <param name="dataTable"></param>
        public System.Collections.Generic.List<Org> OrgDataSetToList<T>(DataTable dataTable)
        {
            // A null or empty table gives null, not an empty list, so callers must check for null.
            // Each row is mapped like GetModel, with Parse skipped for empty values. The table
            // needs the columns id, OrdId, OrgType, OrgNo, OrgName, ParentOrgNo, Profile,
            // RemoveTag, CreateTime and ModifyTime, and a missing one makes the row indexer throw.
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return null;
            }
            System.Collections.Generic.List<Org> lstOrg = new System.Collections.Generic.List<Org>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                Org org = new Org();

                if (dataTable.Rows[i]["id"].ToString() != "")
                {
                    org.Id = int.Parse(dataTable.Rows[i]["id"].ToString());
                }
                if (dataTable.Rows[i]["OrdId"].ToString() != "")
                {
                    org.OrdId = double.Parse(dataTable.Rows[i]["OrdId"].ToString());
                }
                if (dataTable.Rows[i]["OrgType"].ToString() != "")
                {
                    org.OrgType = int.Parse(dataTable.Rows[i]["OrgType"].ToString());
                }
                org.OrgNo = dataTable.Rows[i]["OrgNo"].ToString();
                org.OrgName = dataTable.Rows[i]["OrgName"].ToString();
                org.ParentOrgNo = dataTable.Rows[i]["ParentOrgNo"].ToString();
                org.Profile = dataTable.Rows[i]["Profile"].ToString();
                if (dataTable.Rows[i]["RemoveTag"].ToString() != "")
                {
                    org.RemoveTag = int.Parse(dataTable.Rows[i]["RemoveTag"].ToString());
                }
                if (dataTable.Rows[i]["CreateTime"].ToString() != "")
                {
                    org.CreateTime = long.Parse(dataTable.Rows[i]["CreateTime"].ToString());
                }
                if (dataTable.Rows[i]["ModifyTime"].ToString() != "")
                {
                    org.ModifyTime = long.Parse(dataTable.Rows[i]["ModifyTime"].ToString());
                }
                lstOrg.Add(org);
            }
            return lstOrg;
        }

        /// <summary>
        /// 将关联人员查询到的DataSet 转化为list对象
        /// </summary>
        /// <param name="dataTable"></param>
        public System.Collections.Generic.List<Rel> RelDataSetToList<T>(DataTable dataTable)
        {
            // Same rule: a null or empty table gives null. It reads the relative table's columns
            // orgNo, userNo, relationType, createTime, id, modifyTime, removeTag and OrdId, so it
            // expects rows shaped like relativeDAL's select * output.
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return null;
            }
            System.Collections.Generic.List<Rel> lstRel = new System.Collections.Generic.List<Rel>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                Rel rel = new Rel();

                rel.OrgNo = dataTable.Rows[i]["orgNo"].ToString();
                rel.UserNo = dataTable.Rows[i]["userNo"].ToString();
                rel.RelationType = dataTable.Rows[i]["relationType"].ToString();
                if (dataTable.Rows[i]["createTime"].ToString()!="")
                {
                    rel.CreateTime = long.Parse(dataTable.Rows[i]["createTime"].ToString());
                }
                if (dataTable.Rows[i]["id"].ToString() != "")
                {
                    rel.Id = int.Parse(dataTable.Rows[i]["id"].ToString());
                }
                if (dataTable.Rows[i]["modifyTime"].ToString() != "")
                {
                    rel.ModifyTime = long.Parse(dataTable.Rows[i]["modifyTime"].ToString());
                }
                if (dataTable.Rows[i]["removeTag"].ToString() != "")
                {
                    rel.RemoveTag = int.Parse(dataTable.Rows[i]["removeTag"].ToString());
                }
                if (dataTable.Rows[i]["OrdId"].ToString()!="")
                {
                    rel.OrdId = double.Parse(dataTable.Rows[i]["OrdId"].ToString());
                }

                lstRel.Add(rel);
            }
            return lstRel;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside '...', turning a'b into a''b.
            // Null stays null, and both concatenation and string.Format render it as empty text,
            // giving ''. Only quotes are changed, so the result suits quoted literals only.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
