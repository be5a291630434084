/*
 * Reads and writes the relative table, whose rows pair an orgNo with a userNo, through the static
 * SQLiteHelper using hand-built SQL with text fields passed through EscapeSql. Updates identify a
 * row by the orgNo and userNo pair, while Exists, Delete and GetModel use the Id column. Batch
 * methods collect one statement per item, send them to ExecuteSqlTran in one call and map any
 * exception to false. Update(List) runs Update and then falls back to Insert for each row.
 * UpdateDbVersion rebuilds the table for version 1, and GetAllList returns only rows whose
 * removeTag is 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data; 
using System.Text;
using System.Data.SQLite; 
using WelriLix.SQLite; 
using WelriLix.PlainObject.Sqlite ;
namespace WelriLix.DataAccess.Sqlite
{
	/// <summary> 
	/// 数据访问类:relativeDAL 
	/// </summary> 
	public partial class relativeDAL 
	{
		public relativeDAL() 
        {
        }
       

		/// <summary> 
		/// 得到最大ID
		/// </summary> 
		public int GetMaxId()
		{
		// Asks the helper for the largest value in the Id column of relative.
		return SQLiteHelper.GetMaxID("Id","relative"); 
		}
		/// <summary> 
		/// 是否存在该记录
		/// </summary> 
		public bool Exists(int id)
		{
		StringBuilder strSql=new StringBuilder();
		strSql.Append("select count(1) from relative");
		// Counts rows with this Id. SQLite matches Id to the id column regardless of case.
		strSql.Append(" where Id="+id+"" );
		return SQLiteHelper.Exists(strSql.ToString());
	    }
		/// <summary> 
		/// 增加一条数据
		/// </summary> 
        public int Insert(WelriLix.Common.Receive.Rel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("insert into relative(");
            strSql.Append("orgNo,userNo,relationType,createTime,modifyTime,removeTag,OrdId)");
            strSql.Append(" values (");
            // Text fields are quoted after EscapeSql and numbers go in bare. id is left out, so
            // AUTOINCREMENT supplies it.
            strSql.Append("'" + EscapeSql(model.OrgNo) + "','" + EscapeSql(model.UserNo) + "','" + EscapeSql(model.RelationType) + "'," + model.CreateTime + "," + model.ModifyTime + "," + model.RemoveTag + "," + model.OrdId + ")");

            // The value from ExecuteNonQuery, converted to int, becomes the result.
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

        public bool Insert(List<WelriLix.Common.Receive.Rel> relList)
        {            
            // A null or empty list counts as success and runs no SQL.
            if (relList == null || relList.Count == 0)
            {
                return true;
            }


            ArrayList arraySaveToLocalDBSqlArray = new ArrayList();
            bool flag = false;         

            // Unlike in Insert(model), createTime, modifyTime and removeTag are quoted here.
            // SQLite's INTEGER affinity on those columns still stores text such as '5' as the
            // integer 5.
            string insertstr = "insert into relative(orgNo,userNo,relationType,createTime,modifyTime,removeTag,OrdId) values ('{0}','{1}','{2}','{3}','{4}','{5}',{6})";
           
            foreach (var m in relList)
            {
                string str = string.Format(insertstr,
                   EscapeSql(m.OrgNo), EscapeSql(m.UserNo), EscapeSql(m.RelationType), m.CreateTime, m.ModifyTime, m.RemoveTag, m.OrdId);
                arraySaveToLocalDBSqlArray.Add(str);
            }
            // Any exception from the batch is swallowed and reported only as false.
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
		public bool UpdateRemoveTag(List<WelriLix.Common.Receive.Rel> lstRel)
        {
            if (lstRel == null || lstRel.Count == 0)
            {
                return true;
            }

            // Rows are matched on both userNo and orgNo, so only that pairing gets the new
            // removeTag.
            string updatestr = "update relative set removeTag={0} where userNo='{1}' and orgNo='{2}'";
            bool flag = false;
            ArrayList arraySaveToLocalDBSqlArray = new ArrayList();
            foreach (var o in lstRel)
            {
                string str = string.Format(updatestr, o.RemoveTag, EscapeSql(o.UserNo), EscapeSql(o.OrgNo));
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

		public void UpdateRemoveTag(string userNo, string orgNo,int removeTag)
		{
			// Runs directly with no try/catch, so errors reach the caller.
			string str = string.Format("update relative set removeTag={0} where userNo='{1}' and orgNo='{2}'", removeTag, EscapeSql(userNo), EscapeSql(orgNo));
			SQLiteHelper.ExecuteNonQuery(str);
		}

		public void UpdateDbVersion(int version)
		{
			// Only version 1 triggers the rebuild; any other value does nothing.
			if(1==version)
			{
				ArrayList arraySaveToLocalDBSqlArray = new ArrayList();
				// Renaming first frees the name relative for the new table and keeps the old rows
				// in relativeTemp for the copy.
				arraySaveToLocalDBSqlArray.Add("alter table relative rename to relativeTemp"); 
				// Indexes move with the renamed table, so they are dropped to free their names.
				// This batch does not recreate them.
				arraySaveToLocalDBSqlArray.Add("drop index idx_relative_Id");
				arraySaveToLocalDBSqlArray.Add("drop index idx_relative_OrgNo");
				arraySaveToLocalDBSqlArray.Add("drop index idx_relative_userNo");
				arraySaveToLocalDBSqlArray.Add("CREATE TABLE relative ( \r\n" +
									"                                    id           INTEGER     NOT NULL\r\n" +
									"                                                             PRIMARY KEY AUTOINCREMENT,\r\n" +
									"                                    orgNo        CHAR( 50 ),\r\n" +
									"                                    userNo       CHAR( 50 ),\r\n" +
									"                                    relationType CHAR( 50 ),\r\n" +
									"                                    OrdId        NUMERIC,\r\n" +
									"                                    createTime   INTEGER,\r\n" +
									"                                    modifyTime   INTEGER,\r\n" +
									"                                    removeTag    INTEGER \r\n" +
									"                                )");
				// id is copied explicitly so existing rows keep their keys under the new
				// AUTOINCREMENT column.
				arraySaveToLocalDBSqlArray.Add("insert into relative(id,orgNo,userNo,relationType,OrdId,createTime,modifyTime,removeTag) select id,orgNo,userNo,relationType,OrdId,createTime,modifyTime,removeTag from relativeTemp");
				arraySaveToLocalDBSqlArray.Add("drop table relativeTemp"); 
				SQLiteHelper.ExecuteSqlTran(arraySaveToLocalDBSqlArray);
			}
		}


		/// <summary>
		/// 更新一条数据
		/// </summary> 
        public bool Update(WelriLix.Common.Receive.Rel model)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update relative set ");
            // orgNo and userNo form the key and are not changed; every other column is
            // overwritten.
            strSql.Append("relationType='" + EscapeSql(model.RelationType) + "',");
            strSql.Append("createTime=" + model.CreateTime + ",");
            strSql.Append("modifyTime=" + model.ModifyTime + ",");
            strSql.Append("OrdId=" + model.OrdId + ",");
            strSql.Append("removeTag=" + model.RemoveTag + " ");
            strSql.Append(" where orgNo='" + EscapeSql(model.OrgNo) + "' and userNo='").Append(EscapeSql(model.UserNo)).Append("'");
            // Returns true when at least one row matched. Update(List) relies on this result to
            // decide whether to insert instead.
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
		/// 批量更新更新一条数据
		/// </summary> 
		public bool UpdateOnly(List<WelriLix.Common.Receive.Rel> lstRel)
		{
            if (lstRel == null || lstRel.Count == 0)
            {
                return true;
            }

            // Placeholders 0 to 6 take the arguments below in order, with the last two naming the
            // row's orgNo and userNo.
            string updatestr = "update relative set relationType='{0}',createTime={1},modifyTime={2},OrdId={3}, removeTag={4} where OrgNo='{5}' and userNo='{6}'";
			bool flag = false;
			ArrayList arraySaveToLocalDBSqlArray = new ArrayList();
			foreach (var o in lstRel)
			{
                string str = string.Format(updatestr, EscapeSql(o.RelationType), o.CreateTime, o.ModifyTime, o.OrdId, o.RemoveTag, EscapeSql(o.OrgNo), EscapeSql(o.UserNo));
				arraySaveToLocalDBSqlArray.Add(str);
			}
			// No insert follows, so a pair without a row stays absent and the call can still
			// report true.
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

		public void Update(List<WelriLix.Common.Receive.Rel> rels)
		{
			// rels must not be null. Each row is updated in place or, when no orgNo/userNo pair
			// matched, inserted, each as its own statement outside any batch.
			foreach (var r in rels)
			{
				if (!Update(r))
				{
					Insert(r);
				}

			}
		}

		/// <summary>
		/// 删除一条数据
		/// </summary>
		public bool Delete(int id)
		{
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from relative ");
			strSql.Append(" where Id="+id+"" );
			// Returns true only when at least one row was removed.
			if (SQLiteHelper.ExecuteNonQuery(strSql.ToString())>0)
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

			StringBuilder strSql=new StringBuilder();
			strSql.Append("delete from relative ");
			// An already empty table gives false, because no rows were affected.
			if (SQLiteHelper.ExecuteNonQuery(strSql.ToString())>0)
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
			
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select * from relative ");
            strSql.Append(" where Id=" + id + "");
			WelriLix.PlainObject.Sqlite.relativeModel model=new WelriLix.PlainObject.Sqlite.relativeModel();
			DataTable ds=SQLiteHelper.GetDataTable(strSql.ToString());
			// When no row has this id, the method returns null rather than an empty model.
			if(ds.Rows.Count>0)
			{
				// A NULL column reads as an empty string through DBNull, so these checks leave the
				// field at its default instead of letting Parse throw.
				if(ds.Rows[0]["Id"].ToString()!="")
				{
					model.id=int.Parse(ds.Rows[0]["Id"].ToString());
				}
				model.orgNo=ds.Rows[0]["orgNo"].ToString();
				model.userNo=ds.Rows[0]["userNo"].ToString();
				model.relationType=ds.Rows[0]["relationType"].ToString();
				if(ds.Rows[0]["createTime"].ToString()!="")
				{
					model.createTime=long.Parse(ds.Rows[0]["createTime"].ToString());
				}
				if(ds.Rows[0]["modifyTime"].ToString()!="")
				{
					model.modifyTime=long.Parse(ds.Rows[0]["modifyTime"].ToString());
				}
				if(ds.Rows[0]["removeTag"].ToString()!="")
				{
					model.removeTag=int.Parse(ds.Rows[0]["removeTag"].ToString());
				}

                if (ds.Rows[0]["OrdId"].ToString() != "")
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
		/// 获得某种类型用户的列表
		/// param:public string strWhere
		/// </summary>
		public System.Data.DataTable GetList(string strWhere)
		{
			StringBuilder strSql=new StringBuilder();
			strSql.Append("select * ");
			strSql.Append(" FROM relative ");
			// strWhere is appended as raw SQL. A blank string returns every row, and a null
			// strWhere throws on Trim.
			if(strWhere.Trim()!="")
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
			// Only rows with removeTag=0 are returned, so rows whose tag was set through
			// UpdateRemoveTag are left out.
			strSql.Append(" FROM relative where removeTag=0");
			return SQLiteHelper.GetDataTable(strSql.ToString());
		}

        private static string EscapeSql(string value)
        {
            // Doubles single quotes so A'B becomes A''B inside a quoted literal. Null stays null
            // and is later written as an empty string.
            return value == null ? null : value.Replace("'", "''");
        }

    } 
}
