/*
 * Reads and writes the organiztion table of the local SQLite database through the static
 * SQLiteHelper, building each statement as a SQL string and passing the text fields of models
 * through EscapeSql. Single-row methods run one statement each. The list-based Insert,
 * UpdateRemoveTag and UpdateOlny collect one statement per item in an ArrayList, pass the whole
 * batch to SQLiteHelper.ExecuteSqlTran in one call, and turn any exception into false.
 * Update(List) instead works row by row, updating by OrgNo and inserting when nothing matched.
 * OrgDataSetToList and RelDataSetToList turn DataTables, such as those from GetList or GetAllList,
 * into Receive objects, and UpdateDbVersion rebuilds the table schema for version 1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Data.SQLite;
using WelriLix.SQLite;
using WelriLix.PlainObject.Sqlite;
namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 数据访问类:organiztionDAL
    /// </summary>
    public partial class OrganizationDAL
    {
        public OrganizationDAL()
        {
        }


        /// <summary>
        /// 得到最大ID
        /// </summary>
        public int GetMaxId()
        {
            // Asks the helper for the largest value in the id column of organiztion.
            return SQLiteHelper.GetMaxID("id", "organiztion");
        }
        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists()
        {
            StringBuilder strSql = new StringBuilder();
            // There is no where clause, so the query counts every row in the table rather than
            // checking for one record.
            strSql.Append("select count(OrdId) from organiztion");

            return SQLiteHelper.Exists(strSql.ToString());
        }

        /// <summary>
        ///添加更新机构基本信息
        /// </summary>
        public int Insert(organiztionModel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into organiztion(");
            strSql.Append("OrdId,OrgType,OrgNo,OrgName,ParentOrgNo,Profile,RemoveTag,CreateTime,ModifyTime)");
            strSql.Append(" values (");
            // Numbers go in unquoted and text values go inside quotes after EscapeSql, so A'B is
            // written as 'A''B'. A null text field becomes an empty string through concatenation,
            // so it is stored as '' and not as NULL.
            strSql.Append(model.OrdId + "," + model.OrgType + ",'" + EscapeSql(model.OrgNo) + "','" + EscapeSql(model.OrgName) + "','" + EscapeSql(model.ParentOrgNo) + "','" + EscapeSql(model.Profile) + "'," + model.RemoveTag + "," + model.CreateTime + "," + model.ModifyTime + ")");
            // ExecuteNonQuery's result is boxed into obj, and that value, converted back to int,
            // is what the caller receives.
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

        public bool Insert(List<WelriLix.Common.Receive.Org> orgList)
        {
            // A null or empty list counts as success and runs no SQL.
            if (orgList == null || orgList.Count == 0)
            {
                return true;
            }
            bool flag = false;
            ArrayList arraySaveToLocalDBSqlArray = new ArrayList();
            foreach (var m in orgList)
            {
                StringBuilder strSql = new StringBuilder();
                strSql.Append("insert into organiztion(");
                // The column list leaves out id, so each new row takes the next AUTOINCREMENT key.
                // The values appended below must follow exactly this column order.
                strSql.Append("OrgType,CreateTime,RemoveTag,OrdId,OrgNo,OrgName,ModifyTime,ParentOrgNo,Profile)");
                strSql.Append(" values (");
                strSql.Append(m.OrgType + "," + m.CreateTime + "," + m.RemoveTag + "," + m.OrdId + ",'" + EscapeSql(m.OrgNo) + "','" + EscapeSql(m.OrgName) + "'," + m.ModifyTime + ",'" + EscapeSql(m.ParentOrgNo) + "','" + EscapeSql(m.Profile) + "')");
                arraySaveToLocalDBSqlArray.Add(strSql.ToString());
            }

            // All statements go to ExecuteSqlTran in a single call. Any exception is swallowed and
            // reported only as false, so the caller cannot tell which statement failed.
            try
            {
                SQLiteHelper.ExecuteSqlTran(arraySaveToLocalDBSqlArray);
                flag = true;
            }
            catch
            {
                flag = false;
            }
            return flag;
        }


        /// <summary>
        /// 批量更新，待删除标示
        /// </summary> 
        public bool UpdateRemoveTag(List<WelriLix.Common.Receive.Org> lstOrg)
        {
            if (lstOrg == null || lstOrg.Count == 0)
            {
                return true;
            }

            // Only RemoveTag changes, and rows are matched by OrgNo alone, so every row that
            // shares that OrgNo gets the new tag.
            string updatestr = "update organiztion set RemoveTag={0} where OrgNo='{1}'";
            bool flag = false;
            ArrayList arraySaveToLocalDBSqlArray = new ArrayList();
            foreach (var o in lstOrg)
            {
                string str = string.Format(updatestr, o.RemoveTag, EscapeSql(o.OrgNo));
                arraySaveToLocalDBSqlArray.Add(str);
            }
            try
            {
                SQLiteHelper.ExecuteSqlTran(arraySaveToLocalDBSqlArray);
                flag = true;
            }
            catch
            {
                flag = false;
            }
            return flag;
        }

        public void UpdateRemoveTag(string orgNo, int removeTag)
        {
            // This is the single-row form of the batch method above. It runs directly with no
            // try/catch, so errors reach the caller.
            string str = string.Format("update organiztion set RemoveTag={0} where OrgNo='{1}'", removeTag, EscapeSql(orgNo));
            SQLiteHelper.ExecuteNonQuery(str);
        }

        public void UpdateDbVersion(int version)
        {
            // Only version 1 triggers the rebuild; any other value does nothing.
            if (1 == version)
            {
                ArrayList arraySaveToLocalDBSqlArray = new ArrayList();
                // Renaming first frees the name organiztion for the new table, while the old rows
                // stay in organiztionTemp for the copy below.
                arraySaveToLocalDBSqlArray.Add("alter table organiztion rename to organiztionTemp");
                // In SQLite, indexes move with a renamed table, so they are dropped here to free
                // their names. This batch does not recreate them on the new table.
                arraySaveToLocalDBSqlArray.Add("drop index idx_organiztion_OrgName");
                arraySaveToLocalDBSqlArray.Add("drop index idx_organiztion_OrgNo");
                arraySaveToLocalDBSqlArray.Add("drop index idx_organiztion_ParentOrgNo");
                // In the new schema, id is INTEGER PRIMARY KEY AUTOINCREMENT, so inserts that omit
                // id, like those in this class, get generated keys.
                arraySaveToLocalDBSqlArray.Add("CREATE TABLE organiztion ( \r\n" +
                                    "                                    id          INTEGER     NOT NULL\r\n" +
                                    "                                                            PRIMARY KEY AUTOINCREMENT,\r\n" +
                                    "                                    OrgType     INTEGER,\r\n" +
                                    "                                    CreateTime  INTEGER,\r\n" +
                                    "                                    RemoveTag   INTEGER,\r\n" +
                                    "                                    OrdId       NUMERIC,\r\n" +
                                    "                                    OrgNo       CHAR( 50 ),\r\n" +
                                    "                                    OrgName     CHAR( 100 ),\r\n" +
                                    "                                    ModifyTime  INTEGER,\r\n" +
                                    "                                    ParentOrgNo CHAR( 50 ),\r\n" +
                                    "                                    Profile     CHAR( 50 ) \r\n" +
                                    "                                )");
                // id is copied explicitly so existing rows keep their keys. Both column lists name
                // the fields in the same order.
                arraySaveToLocalDBSqlArray.Add("insert into organiztion(id,OrgType,CreateTime,RemoveTag,OrdId,OrgNo,OrgName,ModifyTime,ParentOrgNo,Profile) " +
                                    "select id,OrgType,CreateTime,RemoveTag,OrdId,OrgNo,OrgName,ModifyTime,ParentOrgNo,Profile from organiztionTemp");
                // The temp table is dropped only after its rows have been copied.
                arraySaveToLocalDBSqlArray.Add("drop table organiztionTemp");
                SQLiteHelper.ExecuteSqlTran(arraySaveToLocalDBSqlArray);
            }
        }

        public void Update(List<WelriLix.Common.Receive.Org> orgs)
        {
            StringBuilder strSql = new StringBuilder();
            // orgs must not be null. Each org runs as its own statement outside any batch, so a
            // failure partway through leaves the earlier rows already written.
            foreach (var o in orgs)
            {
                // One builder is reused for every org, so it must be cleared before each statement
                // is built.
                strSql.Clear();
                strSql.Append("update organiztion set ");
                strSql.Append("OrgType=" + o.OrgType + ",");
                strSql.Append("CreateTime=" + o.CreateTime + ",");
                strSql.Append("RemoveTag=" + o.RemoveTag + ",");
                strSql.Append("OrdId=" + o.OrdId + ",");
                strSql.Append("OrgName='" + EscapeSql(o.OrgName) + "',");
                strSql.Append("ModifyTime=" + o.ModifyTime + ",");
                strSql.Append("ParentOrgNo='" + EscapeSql(o.ParentOrgNo) + "',");
                strSql.Append("Profile='" + EscapeSql(o.Profile) + "' ");
                // The match is on OrgNo alone, which is why OrgNo is not among the columns being
                // set.
                strSql.Append(" where OrgNo='" + EscapeSql(o.OrgNo) + "' ");

                int affrows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
                // Zero affected rows means no row has this OrgNo yet, so the same values are
                // inserted instead. This turns the loop into an update-or-insert.
                if (affrows <= 0)
                {
                    strSql.Clear();
                    strSql.Append("insert into organiztion(");
                    strSql.Append("OrgType,CreateTime,RemoveTag,OrdId,OrgNo,OrgName,ModifyTime,ParentOrgNo,Profile)");
                    strSql.Append(" values (");
                    strSql.Append(o.OrgType + "," + o.CreateTime + "," + o.RemoveTag + "," + o.OrdId + ",'" + EscapeSql(o.OrgNo) + "','" + EscapeSql(o.OrgName) + "'," + o.ModifyTime + ",'" + EscapeSql(o.ParentOrgNo) + "','" + EscapeSql(o.Profile) + "')");
                    SQLiteHelper.ExecuteNonQuery(strSql.ToString());
                }
            }
        }

        /// <summary>
        /// 批量更新更新一条数据
        /// </summary> 
        public bool UpdateOlny(List<WelriLix.Common.Receive.Org> lstOrg)
        {
            if (lstOrg == null || lstOrg.Count == 0)
            {
                return true;
            }

            // Placeholders 0 to 8 take the arguments below in order. Text values sit inside
            // quotes, and OrgNo in the where clause picks the row.
            string updatestr = "update organiztion set OrgType={0},CreateTime={1},RemoveTag={2},OrdId={3},OrgName='{4}',ModifyTime={5},ParentOrgNo='{6}',Profile='{7}' where OrgNo='{8}'";
            bool flag = false;
            ArrayList arraySaveToLocalDBSqlArray = new ArrayList();
            foreach (var o in lstOrg)
            {
                string str = string.Format(updatestr, o.OrgType, o.CreateTime, o.RemoveTag, o.OrdId, EscapeSql(o.OrgName),
                    o.ModifyTime, EscapeSql(o.ParentOrgNo), EscapeSql(o.Profile), EscapeSql(o.OrgNo));
                arraySaveToLocalDBSqlArray.Add(str);
            }
            // Unlike Update(List), no insert follows, so an OrgNo that has no row is left absent.
            try
            {
                SQLiteHelper.ExecuteSqlTran(arraySaveToLocalDBSqlArray);
                flag = true;
            }
            catch
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int id)
        {

            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from organiztion ");
            // SQLite matches column names regardless of case, so Id refers to the id key column.
            strSql.Append(" where Id=" + id + "");
            // Returns true only when at least one row was removed; an unknown id gives false.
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
            strSql.Append("delete from organiztion ");
            // An already empty table gives false, because no rows were affected.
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
        public organiztionModel GetModel(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select Id,OrdId,OrgType,OrgNo,OrgName,ParentOrgNo,Profile,RemoveTag,");
            strSql.Append("CreateTime,ModifyTime from organiztion ");
            strSql.Append(" where Id=" + Id + "");

            organiztionModel model = new organiztionModel();

            DataTable ds = SQLiteHelper.GetDataTable(strSql.ToString());

            // When no row has this id, the method returns null rather than an empty model.
            if (ds.Rows.Count > 0)
            {

                // A NULL column reads as DBNull, whose ToString is an empty string. These checks
                // therefore leave the field at its default instead of letting Parse throw.
                if (ds.Rows[0]["Id"].ToString() != "")
                {
                    model.id = int.Parse(ds.Rows[0]["id"].ToString());
                }
                if (ds.Rows[0]["OrdId"].ToString() != "")
                {
                    // OrdId is stored as NUMERIC and read back as a double.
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
                    // CreateTime and ModifyTime are parsed as int here, while OrgDataSetToList
                    // reads them as long. A stored value above 2147483647 makes int.Parse throw
                    // OverflowException in this method.
                    model.CreateTime = int.Parse(ds.Rows[0]["CreateTime"].ToString());
                }
                if (ds.Rows[0]["ModifyTime"].ToString() != "")
                {
                    model.ModifyTime = int.Parse(ds.Rows[0]["ModifyTime"].ToString());
                }
                return model;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获得某种类型用户的列表
        /// param:public string strWhere
        /// </summary>
        public System.Data.DataTable GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM organiztion ");
            // strWhere is appended as raw SQL after "where". An empty or blank string returns
            // every row, and a null strWhere throws on Trim.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        /// <summary>
        /// 获得全部数据列表
        /// </summary>
        public System.Data.DataTable GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            strSql.Append(" FROM organiztion ");
            // Returns every row whatever its RemoveTag, whereas relativeDAL.GetAllList keeps only
            // rows with removeTag=0.
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }



        public List<WelriLix.Common.Receive.Org> OrgDataSetToList<T>(DataTable dataTable)
        {

            // A null or empty table gives null, not an empty list, so callers must check for null.
            if (dataTable == null || dataTable.Rows.Count <= 0) return null;
            List<WelriLix.Common.Receive.Org> lstOrg = new List<WelriLix.Common.Receive.Org>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                WelriLix.Common.Receive.Org org = new WelriLix.Common.Receive.Org();
                // The same empty-string test as in GetModel skips NULL columns.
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
                    // Times are parsed as long here, so values beyond the int range are kept.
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



        public List<WelriLix.Common.Receive.Rel> RelDataSetToList<T>(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count <= 0) return null;

            List<WelriLix.Common.Receive.Rel> lstRel = new List<WelriLix.Common.Receive.Rel>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                WelriLix.Common.Receive.Rel rel = new WelriLix.Common.Receive.Rel();

                // These are the relative table's lowercase column names, with OrdId the one
                // mixed-case name. DataRow lookups also fall back to case-insensitive matching.
                rel.OrgNo = dataTable.Rows[i]["orgNo"].ToString();
                rel.UserNo = dataTable.Rows[i]["userNo"].ToString();
                rel.RelationType = dataTable.Rows[i]["relationType"].ToString();
                if (dataTable.Rows[i]["createTime"].ToString() != "")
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
                if (dataTable.Rows[i]["OrdId"].ToString() != "")
                {
                    rel.OrdId = double.Parse(dataTable.Rows[i]["OrdId"].ToString());
                }
                lstRel.Add(rel);
            }
            return lstRel;
        }

        private static string EscapeSql(string value)
        {
            // Doubles each single quote so the value can sit inside a quoted SQL literal; for
            // example, A'B becomes A''B. Null stays null, and concatenation or string.Format then
            // writes it as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
