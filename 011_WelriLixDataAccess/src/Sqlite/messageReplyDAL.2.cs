/*
 * Keeps canned reply texts in the SQLite messageReply table. Each row has a ReplyType stored as
 * its integer value, the message text and an IsDefault flag. Single-row calls build one statement
 * each. The list Insert and both UpdateReplyIsDefault overloads pass a list of statements to
 * SQLiteHelper.ExecuteSqlTran and turn any exception into false. Reads go through GetModel, which
 * maps one DataTable row to a messageReplyModel. GetModel returns a blank model when the requested
 * row index is past the end.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using WelriLix.SQLite;
using System.Data;
using WelriLix.PlainObject.Sqlite;
namespace WelriLix.DataAccess.Sqlite
{
    public class messageReplyDAL
    {
        /// <summary>
        /// 数据表名
        /// </summary>
        private string tableName;
        /// <summary>
        /// 构造函数
        /// </summary>
        public messageReplyDAL()
        {
            // Set once here and used by every statement except UpdateDbVersion, which writes the
            // table name out itself.
            tableName = "messageReply";
        }

        /// <summary>
        /// 得到最大值
        /// </summary>
        /// <returns></returns>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("Id", tableName);
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public int Insert(messageReplyModel model)
        {
            // The insert is followed by last_insert_rowid() so the helper's result is the new
            // row's id. A null result is reported as 1.
            object obj = SQLiteHelper.ExecuteNonQuery(GetInsertStr(model) + ";select last_insert_rowid();");
            if (obj == null)
            {
                return 1;
            }
            else
            {
                return Convert.ToInt32(obj);
            }
        }

        /// <summary>
        /// 添加数据
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public bool Insert(List<messageReplyModel> modelList)
        {
            bool result = false;
            ArrayList arrayList = new ArrayList();
            // Each model becomes its own insert statement, built by the same GetInsertStr as the
            // single Insert but without the rowid select.
            foreach (messageReplyModel item in modelList)
            {
                arrayList.Add(GetInsertStr(item));
            }
            // Any exception raised while the batch runs is swallowed and reported only as false.
            try
            {
                SQLiteHelper.ExecuteSqlTran(arrayList);
                result = true;
            }
            catch
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private string GetInsertStr(messageReplyModel model)
        {
            // ReplyType is written as its integer cast and IsDefault as 1 or 0, both unquoted;
            // only Message is quoted. For example, type value 2, message "it's" and IsDefault true
            // give values(2,'it''s',1).
            return string.Format("insert into {0}(ReplyType,Message,IsDefault) values({1},'{2}',{3})",tableName,(int)model.ReplyType,EscapeSql(model.Message),model.IsDefault?1:0);
        }
        /// <summary>
        /// 更新一条数据
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool Update(messageReplyModel model)
        {
            // Rewrites all three columns of the row with the model's id. Returns false when no row
            // has that id.
            int iret = SQLiteHelper.ExecuteNonQuery(string.Format("update {0} set ReplyType={1},Message='{2}',IsDefault={3} where id={4}",tableName,(int)model.ReplyType,EscapeSql(model.Message),model.IsDefault?1:0,model.id));
            if (iret > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="id"></param>
        public void Delete(int id)
        {
            // No result is returned, so deleting an id that does not exist goes unnoticed by the
            // caller.
            SQLiteHelper.ExecuteNonQuery(string.Format("delete from {0} where id={1}",tableName,id));
        }

        /// <summary>
        /// 检测是否存在
        /// </summary>
        /// <param name="message"></param>
        /// <param name="replyType"></param>
        /// <returns></returns>
        public bool IsExistMessage(string message, ReplyType replyType)
        {
            bool bret = true;
            // The message must match exactly, and only rows of the given reply type are
            // considered.
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("select * from {0} where ReplyType={1} and Message='{2}'",tableName,(int)replyType,EscapeSql(message)));
            // Both branches overwrite bret, so its starting value never reaches the caller.
            if (dt.Rows.Count > 0)
            {
                bret = true;
            }
            else
            {
                bret = false;
            }
            return bret;
        }

        /// <summary>
        /// 更新版本用
        /// </summary>
        public void UpdateDbVersion(int version)
        {
            // Only version 1 triggers the rebuild; any other value does nothing.
            if (version == 1)
            {
                string table1 = "messageReply";
                string table2 = "messageReplyTemp";
                ArrayList updatelist = new ArrayList();
                updatelist.Add("alter table " + table1 + " rename to " + table2);

                updatelist.Add(@"CREATE TABLE messageReply ( 
                                        id        INTEGER      NOT NULL
                                                               PRIMARY KEY AUTOINCREMENT,
                                        ReplyType INT          NOT NULL,
                                        Message   CHAR( 200 ),
                                        IsDefault BOOL 
                                    )");
                // The copy is positional, so the renamed table must hold exactly the four columns
                // id, ReplyType, Message and IsDefault, in that order.
                updatelist.Add("INSERT INTO " + table1 + " SELECT * FROM " + table2);
                updatelist.Add("drop table " + table2);

                SQLiteHelper.ExecuteSqlTran(updatelist);
            }
        }

        /// <summary>
        /// 更改回复默认值
        /// </summary>
        /// <param name="message"></param>
        /// <param name="replyType"></param>
        /// <returns></returns>
        public bool UpdateReplyIsDefault(string message,ReplyType replyType)
        {
            bool bret = false;

            ArrayList arrayList = new ArrayList();

            // First clears the flag on every reply of this type, then sets it on the rows whose
            // text matches. Both statements go to ExecuteSqlTran as one batch. If no text matches,
            // the type is left with no default and the method still returns true. If several rows
            // share the text, all of them become default.
            string strSql = string.Format("update {0} set IsDefault=0 where ReplyType={1}",tableName,(int)replyType);
            arrayList.Add(strSql);

            strSql = string.Format("update {0} set IsDefault=1 where ReplyType={1} and Message='{2}'",tableName,(int)replyType,EscapeSql(message));
            arrayList.Add(strSql);

            try
            {
                SQLiteHelper.ExecuteSqlTran(arrayList);
                bret = true;
            }
            catch
            {
                bret = false;
            }

            return bret;
        }
        /// <summary>
        /// 更改回复默认值
        /// </summary>
        /// <param name="id"></param>
        /// <param name="replyType"></param>
        /// <returns></returns>
        public bool UpdateReplyIsDefault(int id, ReplyType replyType)
        {
            bool bret = false;
            ArrayList arrayList = new ArrayList();
            string strSql = string.Format("update {0} set IsDefault=0 where ReplyType={1}", tableName, (int)replyType);
            arrayList.Add(strSql);

            // The id must also belong to the same reply type. An id of another type leaves this
            // type with no default, yet true is still returned.
            strSql = string.Format("update {0} set IsDefault=1 where ReplyType={1} and id={2}", tableName, (int)replyType, id);
            arrayList.Add(strSql);

            try
            {
                SQLiteHelper.ExecuteSqlTran(arrayList);
                bret = true;
            }
            catch
            {
                bret = false;
            }

            return bret;
        }
        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public messageReplyModel GetModelByID(int id)
        {
            DataTable ds = SQLiteHelper.GetDataTable(string.Format("select id,ReplyType,Message,IsDefault from {0} where id={1}",tableName,id));
            // When no row has this id, GetModel returns a model with default values rather than
            // null.
            return GetModel(ds, 0);
        }

        /// <summary>
        /// 得到某回复类型的所有model
        /// </summary>
        /// <param name="replyType"></param>
        /// <returns></returns>
        public List<messageReplyModel> Get(ReplyType replyType)
        {
            DataTable smdt = SQLiteHelper.GetDataTable(string.Format("select id,ReplyType,Message,IsDefault from {0} where ReplyType={1}",tableName,(int)replyType));
            List<messageReplyModel> smlist = new List<messageReplyModel>();

            // Rows are mapped one by one in the order the query returned them, which has no ORDER
            // BY.
            for (int i = 0; i < smdt.Rows.Count; i++)
            {
                smlist.Add(GetModel(smdt, i));
            }
            return smlist;
        }
        #region 私有方法

        /// <summary>
        /// 得到对象
        /// </summary>
        /// <param name="dtModel"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private messageReplyModel GetModel(DataTable dtModel, int index)
        {

            messageReplyModel model = new messageReplyModel();
            // An index beyond the last row leaves the new model with its default values.
            if (dtModel.Rows.Count > index)
            {
                // A NULL column gives DBNull, whose text is empty. The empty-string checks skip
                // parsing in that case and keep the model default.
                if (dtModel.Rows[index]["id"].ToString() != "")
                {
                    model.id = int.Parse(dtModel.Rows[index]["id"].ToString());
                }
                if (dtModel.Rows[index]["ReplyType"].ToString() != "")
                {
                    // The integer is cast straight to the enum, so a value with no named member is
                    // kept as it is.
                    model.ReplyType = (ReplyType)int.Parse(dtModel.Rows[index]["ReplyType"].ToString());
                }

                model.Message = dtModel.Rows[index]["Message"].ToString();

                if (dtModel.Rows[index]["IsDefault"].ToString() != "")
                {
                    // Convert.ToBoolean on a string accepts only "True" or "False" in any case, so
                    // the column's text form must be one of those.
                    model.IsDefault = Convert.ToBoolean(dtModel.Rows[index]["IsDefault"].ToString());
                }
                else
                {
                    model.IsDefault = false;
                }
            }

            return model;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // A null value stays null. Otherwise every single quote is doubled, so "it's" becomes
            // "it''s".
            return value == null ? null : value.Replace("'", "''");
        }
        #endregion

    }
}
