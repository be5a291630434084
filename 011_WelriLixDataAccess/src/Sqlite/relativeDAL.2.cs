/*
 * Maps Rel objects to and from the SQLite table relative, where each row links an orgNo to a
 * userNo with a relationType and a removeTag, by building SQL text for SQLiteHelper. Updates and
 * the removeTag change find rows by the orgNo and userNo pair, while Exists, Delete and GetModel
 * use the id column. Batch methods gather one statement per Rel, pass the list to ExecuteSqlTran,
 * and return false if it throws. Update(List) instead calls Update(Rel) for each item and falls
 * back to Insert(Rel) when no row matched. String values go through EscapeSql before being quoted.
 */
using System;
using System.Data;
using System.Text;
using WelriLix.SQLite;

using WelriLix.Common.Receive;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// relative数据访问类:relative
    /// </summary>
    public class relativeDAL
    {
        public relativeDAL()
        { }
        #region  BasicMethod
        /// <summary>
        /// 得到最大ID
        /// </summary>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("Id", "relative");
        }

        /// <summary>
        /// 是否存在该记录
        /// </summary>
        public bool Exists(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select count(1) from relative");
            strSql.Append(" where Id=" + id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Insert(global::WelriLix.Common.Receive.Rel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into relative(");
            strSql.Append("orgNo,userNo,relationType,createTime,modifyTime,removeTag,OrdId)");
            strSql.Append(" values (");
            // Values follow the column list above, and OrdId is appended unquoted. The number
            // returned is the helper's ExecuteNonQuery result as int, or 1 when that result is
            // null.
            strSql.Append("'" + EscapeSql(model.OrgNo) + "','" + EscapeSql(model.UserNo) + "','" + EscapeSql(model.RelationType) + "'," + model.CreateTime.ToString() + "," + model.ModifyTime.ToString() + "," + model.RemoveTag.ToString() + "," + model.OrdId + ")");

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

        public bool Insert(System.Collections.Generic.List<Rel> relList)
        {
            if (relList == null || relList.Count == 0)
            {
                return true;
            }

            System.Collections.ArrayList sql = new System.Collections.ArrayList();

            bool success = false;
            // CreateTime, ModifyTime and RemoveTag are quoted here ('{3}' to '{5}'), unlike the
            // single-row Insert. Because those columns are INTEGER, SQLite stores such numeric
            // text as integers. A null or empty list returns true with no SQL run.
            string strSsql = "insert into relative(orgNo,userNo,relationType,createTime,modifyTime,removeTag,OrdId) values ('{0}','{1}','{2}','{3}','{4}','{5}',{6})";
            foreach (var org in relList)
            {
                string result = string.Format(strSsql, EscapeSql(org.OrgNo), EscapeSql(org.UserNo), EscapeSql(org.RelationType), org.CreateTime, org.ModifyTime, org.RemoveTag, org.OrdId);

                sql.Add(result);
            }

            try
            {
                SQLiteHelper.ExecuteSqlTran(sql);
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
        /// <param name="lstRel"></param>
        public bool UpdateRemoveTag(System.Collections.Generic.List<Rel> lstRel)
        {
            if (lstRel == null || lstRel.Count == 0)
            {
                return true;
            }

            // The key is the userNo and orgNo pair, and the arguments below pass UserNo before
            // OrgNo to fill {1} and {2}. Example: removeTag 1, userNo u1 and orgNo o1 give update
            // relative set removeTag=1 where userNo='u1' and orgNo='o1'.
            string strSql = @"update relative set removeTag={0} where userNo='{1}' and orgNo='{2}'";

            bool success = false;

            System.Collections.ArrayList lstSql = new System.Collections.ArrayList();

            foreach (Rel rel in lstRel)
            {
                string result = string.Format(strSql, rel.RemoveTag, EscapeSql(rel.UserNo), EscapeSql(rel.OrgNo));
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
        /// Runs the same statement for one pair directly, with no result returned and nothing
        /// caught.
        /// </summary>
        public void UpdateRemoveTag(string userNo, string orgNo, int removeTag)
        {
            SQLiteHelper.ExecuteNonQuery(string.Format("update relative set removeTag={0} where userNo='{1}' and orgNo='{2}'", removeTag, EscapeSql(userNo), EscapeSql(orgNo)));
        }

        /// <summary>
        /// The three drop index statements need indexes with those names to exist, since none uses
        /// IF EXISTS. SQLite keeps them attached to the renamed table under the same names. The
        /// copy names every column, id included, so old ids survive and new AUTOINCREMENT ids
        /// continue above them.
        /// </summary>
        public void UpdateDbVersion(int version)
        {
            if (version == 1)
            {
                // Upgrade to version 1: the old table is renamed and its indexes dropped, then it
                // is recreated with an AUTOINCREMENT id and the rows are copied back before the
                // temp table is dropped. Any other version number does nothing.
                SQLiteHelper.ExecuteSqlTran(new System.Collections.ArrayList()
                {
                    @"alter table relative rename to relativeTemp",
                    @"drop index idx_relative_Id",
                    @"drop index idx_relative_OrgNo",
                    @"drop index idx_relative_userNo",
                    @"CREATE TABLE relative ( 
                                    id           INTEGER     NOT NULL
                                                             PRIMARY KEY AUTOINCREMENT,
                                    orgNo        CHAR( 50 ),
                                    userNo       CHAR( 50 ),
                                    relationType CHAR( 50 ),
                                    OrdId        NUMERIC,
                                    createTime   INTEGER,
                                    modifyTime   INTEGER,
                                    removeTag    INTEGER 
                                )",
                    @"insert into relative(id,orgNo,userNo,relationType,OrdId,createTime,modifyTime,removeTag) select id,orgNo,userNo,relationType,OrdId,createTime,modifyTime,removeTag from relativeTemp",
                    @"drop table relativeTemp"
                });
            }
        }

        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(global::WelriLix.Common.Receive.Rel model)
        {
            // Overwrites every column except the orgNo and userNo key. The result is true only if
            // the helper reports at least one changed row. Update(List) reads false as a missing
            // pair and inserts instead.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update relative set ");

            strSql.Append("relationType='" + EscapeSql(model.RelationType) + "',");
            strSql.Append("createTime=" + model.CreateTime.ToString() + ",");
            strSql.Append("modifyTime=" + model.ModifyTime.ToString() + ",");
            strSql.Append("OrdId=" + model.OrdId + ",");
            strSql.Append("removeTag=" + model.RemoveTag.ToString() + " ");
            strSql.Append(" where orgNo='" + EscapeSql(model.OrgNo) + "' and userNo='" + EscapeSql(model.UserNo) + "'");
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

        public bool UpdateOnly(System.Collections.Generic.List<Rel> lstRel)
        {
            if (lstRel == null || lstRel.Count == 0)
            {
                return true;
            }

            // OrgNo in the where clause matches the orgNo column because SQLite column names are
            // case-insensitive. A pair with no row changes nothing and still counts as success,
            // because nothing is inserted here.
            string strSql = @"update relative set relationType='{0}',createTime={1},modifyTime={2},OrdId={3}, removeTag={4} where OrgNo='{5}' and userNo='{6}'";

            bool success = false;

            System.Collections.ArrayList lstSql = new System.Collections.ArrayList();

            foreach (Rel rel in lstRel)
            {
                string result = string.Format(strSql, EscapeSql(rel.RelationType), rel.CreateTime, rel.ModifyTime, rel.OrdId, rel.RemoveTag, EscapeSql(rel.OrgNo), EscapeSql(rel.UserNo));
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
        /// rels must not be null. Each Rel costs one update and, when that matched nothing, one
        /// insert. These are separate calls, so there is no batch result, and errors from either
        /// call propagate.
        /// </summary>
        public void Update(System.Collections.Generic.List<Rel> rels)
        {
            foreach (var rel in rels)
            {
                bool flag = this.Update(rel);
                if (!flag)
                {
                    Insert(rel);
                }
            }
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from relative ");
            strSql.Append(" where Id=" + id.ToString());
            // True only when a row with this id was removed.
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
            strSql.Append("delete from relative ");
            // An already empty table gives false although the statement ran.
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
        public WelriLix.PlainObject.Sqlite.relativeModel GetModel(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from relative ");
            strSql.Append(" where Id=" + id.ToString());
            WelriLix.PlainObject.Sqlite.relativeModel model = new WelriLix.PlainObject.Sqlite.relativeModel();
            // select * returns the id column, and reading it as Id works because DataRow lookup
            // falls back to a case-insensitive match. Only the first row is used, and empty text
            // from a NULL leaves the model's default. No row gives null.
            DataTable ds = SQLiteHelper.GetDataTable(strSql.ToString());
            if (ds.Rows.Count > 0)
            {

                if (ds.Rows[0]["Id"].ToString() != "")
                {
                    model.id = int.Parse(ds.Rows[0]["Id"].ToString());
                }
                model.orgNo = ds.Rows[0]["orgNo"].ToString();
                model.userNo = ds.Rows[0]["userNo"].ToString();
                model.relationType = ds.Rows[0]["relationType"].ToString();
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
                if (ds.Rows[0]["OrdId"].ToString()!="")
                {
                    model.OrdId = double.Parse(ds.Rows[0]["OrdId"].ToString());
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
            strSql.Append(" FROM relative ");
            // strWhere is placed verbatim after where and must be a complete condition. A blank
            // value gives every row, and null throws at Trim.
            if (strWhere.Trim() != "")
            {
                strSql.Append(" where " + strWhere);
            }
            return SQLiteHelper.GetDataTable(strSql.ToString());
        }
        public DataTable GetAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * ");
            // Only rows with removeTag 0 come back, whereas GetList with a blank condition returns
            // all rows.
            strSql.Append(" FROM relative where removeTag=0");

            return SQLiteHelper.GetDataTable(strSql.ToString());
        }
        #endregion  BasicMethod

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // Doubles single quotes for use inside '...' literals. Null stays null, and the
            // callers' concatenation and string.Format render it as empty text, giving ''.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
