/*
 * Manages the quick-reply texts kept in the messageReply table, each with a ReplyType, a message
 * and an IsDefault flag. Writes are built as SQL text, with ReplyType stored as its integer value
 * and IsDefault stored as 1 or 0. Batch work, such as inserting a list or moving the default flag,
 * is passed to SQLiteHelper.ExecuteSqlTran, and any exception is turned into a false result. Reads
 * select the same four columns and map each row through GetModel. UpdateDbVersion rebuilds the
 * table into the four-column layout that GetModel reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelriLix.PlainObject.Sqlite;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    ///数据访问类:messageReply
    /// </summary>
    public class messageReplyDAL
    {
        /// <summary>
        /// Set once in the constructor and used in every statement except the migration, which
        /// names the table directly.
        /// </summary>
        private string tableName;
        public messageReplyDAL()
        {
            this.tableName = "messageReply";
        }

        /// <summary>
        /// Doubles single quotes so the text can sit inside a '...' SQL literal; null stays null
        /// and is formatted as empty text.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        ///最大的ID

        /// </summary>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("Id", tableName);
        }

        #region  BasicMethod

        /// <summary>
        /// 增加一条数据

        /// </summary>
        public int Insert(messageReplyModel model)
        {

            // The insert is followed by a last_insert_rowid query in the same batch. A null result
            // from the helper gives 1; otherwise the result is converted to int.
            object obj = SQLiteHelper.ExecuteNonQuery(GetInsertStr(model) + ";select last_insert_rowid();");
            if (obj == null)
                return 1;
            else
                return Convert.ToInt32(obj);
        }
        /// <summary>
        /// 增加一组数据 
        /// </summary>
        public bool Insert(List<messageReplyModel> modelList)
        {
            // Builds one insert statement per model and passes them all to ExecuteSqlTran in one
            // call. Any exception is caught, so the caller only sees false.
            bool flag = false;
            ArrayList arrayList = new ArrayList();
            foreach (messageReplyModel modle in modelList)
            {
                arrayList.Add(GetInsertStr(modle));
            }
            try
            {
                SQLiteHelper.ExecuteSqlTran(arrayList);
                flag = true;
            }
            catch
            {
                flag = false;
            }
            return flag;
        }


        #endregion


        private string GetInsertStr(messageReplyModel model)
        {
            // ReplyType is written as its integer value and the bool IsDefault as 1 or 0; only
            // Message is quoted and escaped.
            return string.Format("insert into {0}(ReplyType,Message,IsDefault) values({1},'{2}',{3})", this.tableName, (int)model.ReplyType, Escape(model.Message), model.IsDefault ? 1 : 0);
        }
        /// <summary>
        /// 更新一条数据

        /// </summary>
        public bool Update(messageReplyModel model)
        {
            if (SQLiteHelper.ExecuteNonQuery(string.Format("update {0} set ReplyType={1},Message='{2}',IsDefault={3} where id={4}", this.tableName, (int)model.ReplyType, Escape(model.Message), model.IsDefault ? 1 : 0, model.id)) > 0)
                return true;
            else
                return false;
        }
        /// <summary>
        /// 删除一条数据

        /// </summary>
        public void Delete(int id)
        {
            SQLiteHelper.ExecuteNonQuery(string.Format("delete from {0} where id={1}", tableName, id));

        }

        /// <summary>
        /// 判断消息是否存在
        /// </summary>

        public bool IsExistMessage(string message, ReplyType replyType)
        {
            bool flag = true;
            // Escaping here must match what Insert stored, so a message containing a quote is
            // still found.
            DataTable dtg = SQLiteHelper.GetDataTable(string.Format("select * from {0} where ReplyType={1} and Message='{2}'", tableName, (int)replyType, Escape(message)));
            if (dtg.Rows.Count > 0)
            {
                flag = true;
            }
            else
            {
                flag = false;
            }
            return flag;

        }


        public void UpdateDbVersion(int version)
        {
            if (version == 1)
            {
                string sql1 = "alter table messageReply rename to messageReplyTemp";
                string sql2 = @"CREATE TABLE messageReply ( 
                                        id        INTEGER      NOT NULL
                                                               PRIMARY KEY AUTOINCREMENT,
                                        ReplyType INT          NOT NULL,
                                        Message   CHAR( 200 ),
                                        IsDefault BOOL 
                                    )";
                // SELECT * with no column list only copies cleanly when the old table has exactly
                // these four columns in this order.
                string sql3 = "INSERT INTO messageReply SELECT * FROM messageReplyTemp";
                string sql4 = "drop table messageReplyTemp";

                ArrayList arrayList = new ArrayList()
                {
                    sql1,
                    sql2,
                    sql3,
                    sql4
                };

                SQLiteHelper.ExecuteSqlTran(arrayList);
            }
        }

        /// <summary>
        /// 更新回复信息默认值

        /// </summary>
        public bool UpdateReplyIsDefault(string message, ReplyType replyType)
        {
            bool flag = false;
            ArrayList arrayList = new ArrayList();
            // Clears the flag on every reply of this type first and then sets it on the matching
            // message, so at most that message stays default. Running the two statements in the
            // other order would clear the new default as well, and if no message matches, the type
            // ends with no default at all.
            string strSql = string.Format("update {0} set IsDefault=0 where ReplyType={1}", tableName, (int)replyType);
            arrayList.Add(strSql);
            strSql = string.Format("update {0} set IsDefault=1 where ReplyType={1} and Message='{2}'", tableName, (int)replyType, Escape(message));
            arrayList.Add(strSql);
            try
            {
                SQLiteHelper.ExecuteSqlTran(arrayList);
                flag = true;
            }
            catch
            {
                flag = false;
            }
            return flag;
        }
        /// <summary>
        /// 更新回复信息默认值

        /// </summary>
        public bool UpdateReplyIsDefault(int id, ReplyType replyType)
        {
            bool flag = false;
            ArrayList arrayList = new ArrayList();
            // Works like the message-based overload, but the new default is picked by id, which
            // must also belong to replyType for the second statement to match.
            string strSql = string.Format("update {0} set IsDefault=0 where ReplyType={1}", tableName, (int)replyType);
            arrayList.Add(strSql);
            strSql = string.Format("update {0} set IsDefault=1 where ReplyType={1} and id={2}", tableName, (int)replyType, id);
            arrayList.Add(strSql);
            try
            {
                SQLiteHelper.ExecuteSqlTran(arrayList);
                flag = true;
            }
            catch
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 根据id获取实体类

        /// </summary>
        public messageReplyModel GetModelByID(int id)
        {
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("select id,ReplyType,Message,IsDefault from {0} where id={1}", tableName, id));
            // GetModel is asked for row 0, so an id that is not found gives a new model with
            // default values rather than null.
            return GetModel(dt, 0);
        }



        /// <summary>
        ///获取对应的回复类型信息

        /// </summary>
        public List<messageReplyModel> Get(ReplyType replyType)
        {
            DataTable dtg = SQLiteHelper.GetDataTable(string.Format("select id,ReplyType,Message,IsDefault from {0} where ReplyType={1}", tableName, (int)replyType));
            List<messageReplyModel> lst = new List<messageReplyModel>();
            for (int i = 0; i < dtg.Rows.Count; i++)
            {
                lst.Add(GetModel(dtg, i));
            }
            return lst;
        }

        private messageReplyModel GetModel(DataTable dtModel, int index)
        {
            messageReplyModel model = new messageReplyModel();
            // An index past the last row leaves the model at its defaults. Inside the row, empty
            // column text, which is what DBNull converts to, skips parsing so the property keeps
            // its default.
            if (dtModel.Rows.Count > index)
            {
                if (dtModel.Rows[index]["id"].ToString() != "")
                {
                    model.id = int.Parse(dtModel.Rows[index]["id"].ToString());
                }
                if (dtModel.Rows[index]["ReplyType"].ToString() != "")
                {
                    model.ReplyType = (ReplyType)int.Parse(dtModel.Rows[index]["ReplyType"].ToString());
                }
                model.Message = dtModel.Rows[index]["Message"].ToString();
                if (dtModel.Rows[index]["IsDefault"].ToString() != "")
                {
                    // Convert.ToBoolean parses the text form of the stored value, such as True or
                    // False; empty text gives false.
                    model.IsDefault = Convert.ToBoolean(dtModel.Rows[index]["IsDefault"].ToString());
                }
                else
                {
                    model.IsDefault = false;
                }
            }
            return model;
        }


    }
}
