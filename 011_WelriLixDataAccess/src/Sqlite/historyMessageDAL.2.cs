/*
 * Reads and writes the SQLite historyMessage table, which holds one row per message in the
 * recent-chat list. Each method builds its SQL as text and passes it to SQLiteHelper. String
 * values are placed between single quotes after their quotes are doubled, either through EscapeSql
 * or, for the message body, inline. GetList sorts rows by OrderId and then Mtime and hands the
 * DataTable to OrgDataSetToList, which builds a historyMessageModel from each row. UpdateDbVersion
 * rebuilds the table's schema in one transaction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelriLix.SQLite;
using WelriLix.Common;
using System.Web;
using System.Text;
using WelriLix.PlainObject.Sqlite;
using System.Data;

namespace WelriLix.DataAccess.Sqlite
{
    public class historyMessageDAL
    {
        /// <summary>
        /// Public constant used by every statement except UpdateDbVersion, which writes the table
        /// name out itself.
        /// </summary>
        public const string TABLENAME = "historyMessage";
        public historyMessageDAL() {
        
        }
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("Id", TABLENAME);
        }

        public bool Exists(string to)
        {
            // The same escaped value fills both {1} placeholders, so a match on either the
            // recipient or the sender column counts.
            return SQLiteHelper.Exists(string.Format("select count(1) from {0} where ToNo='{1}' OR FromNo='{1}'", TABLENAME, EscapeSql(to)));
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Insert(historyMessageModel model)
        {
            // Mtime is normalised by DateTimeUtil.CorrectDateTime before it is stored, and the
            // normalised text is what gets quoted.
            string _date = DateTimeUtil.CorrectDateTime(model.Mtime);
            StringBuilder strSql = new StringBuilder();
            // The body is HTML-decoded before its quotes are doubled. Because of this order, a
            // quote that comes from decoding, such as &#39;, is also escaped. The stored text
            // holds the decoded characters, for example "&lt;b&gt;" is stored as "<b>".
            string _message = HttpUtility.HtmlDecode(model.Message);
            _message = _message.Replace("'", "''");
            strSql.Append("insert into ").Append(TABLENAME);
            strSql.Append(" (FromNo,FromName,ToNo,Message,Mtime,MessageType)");
            strSql.Append(" values (");
            strSql.Append("'" + EscapeSql(model.FromNo) + "','" + EscapeSql(model.FromName) + "','");
            // OrderId is not inserted, so a new row takes the column default of 0 declared in
            // UpdateDbVersion. MessageType is written as its ToString() text, and OrgDataSetToList
            // reads it back through ChatMesTypeConvert.ToEnum.
            strSql.Append(EscapeSql(model.ToNo) + "','" + _message + "','" + EscapeSql(_date) + "','" + model.MessageType.ToString() + "')");
            // The appended select makes the batch yield the rowid of the row just inserted, which
            // becomes the return value.
            strSql.Append(";select last_insert_rowid();");
            object obj = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            // When the helper gives back null, the method returns 1 instead of a row id.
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
        /// 更新版本用
        /// </summary>
        public void UpdateDbVersion(int version)
        {
            // Only version 1 triggers the rebuild; any other value does nothing.
            if (version == 1)
            {
                string table1 = "historyMessage";
                string table2 = "historyMessageTemp";
                ArrayList updatelist = new ArrayList();
                // The old table is renamed first so that the new definition can take the original
                // name. Its rows are then copied across and the renamed table is dropped.
                updatelist.Add("alter table " + table1 + " rename to " + table2);

                updatelist.Add(@"CREATE TABLE historyMessage ( 
                                        id          INTEGER       PRIMARY KEY AUTOINCREMENT
                                                                  NOT NULL,
                                        Mtime       DATETIME,
                                        Message     TEXT,
                                        FromNo      CHAR( 50 ),
                                        ToNo        CHAR( 100 ),
                                        FromName    CHAR( 100 ),
                                        MessageType CHAR( 50 ),
                                        OrderId     INTEGER       DEFAULT 0 
                                    )");
                // SELECT * copies by column position, so the renamed table must have exactly the
                // nine columns of the new definition, in the same order.
                updatelist.Add("INSERT INTO " + table1 + " SELECT * FROM " + table2);
                updatelist.Add("drop table " + table2);

                // All four statements are passed together to ExecuteSqlTran as one batch.
                SQLiteHelper.ExecuteSqlTran(updatelist);
            }
        }
        #region 修改没有修改时间
        /// <summary>
        /// 更新一条数据
        /// </summary>
        public bool Update(historyMessageModel model)
        {

            // Rewrites every column of the row chosen by id except OrderId, so the row keeps its
            // place in the recent-chat order.
            string strSql = "update {0} SET FromNo='{1}',FromName='{2}',Message='{3}',Mtime='{4}',MessageType='{5}',ToNo='{6}' Where id={7} ";
            string _date = DateTimeUtil.CorrectDateTime(model.Mtime);
            string str = HttpUtility.HtmlDecode(model.Message);
            str = str.Replace("'", "''");
            int rows = SQLiteHelper.ExecuteNonQuery(string.Format(strSql, TABLENAME, EscapeSql(model.FromNo), EscapeSql(model.FromName), str, EscapeSql(_date), model.MessageType, EscapeSql(model.ToNo), model.id));
            // Returns true when at least one row changed, and false when no row has the given id.
            if (rows > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 修改昵称
        /// <summary>
        /// 更新昵称
        /// </summary>
        public bool Update(string toid, string fromName)
        {
            // Renames the sender on every row whose ToNo equals toid, not on a single row.
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update ").Append(TABLENAME).Append(" set ");
            strSql.Append("FromName='" + EscapeSql(fromName) + "'");
            strSql.Append(" where ToNo='" + EscapeSql(toid) + "' ");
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
        #endregion

        #region UpdateRecentChat
        /// <summary>
        /// 更新排序
        /// </summary>
        public bool Update(string targetId)
        {
            StringBuilder strSql = new StringBuilder();
            // Sets OrderId to one more than the current maximum across the whole table. This moves
            // the chat to the top of GetList, which sorts by OrderId DESC. For example, with a
            // maximum of 5, every row whose ToNo matches gets 6.
            strSql.Append("UPDATE ").Append(TABLENAME).Append(" SET OrderId=1+(SELECT max(OrderId) FROM ").Append(TABLENAME);
            strSql.Append(") where ToNo='" + EscapeSql(targetId) + "' ");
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
        #endregion

        #region 删除某个用户或组的聊天记录
        /// <summary>
        /// 删除某个用户或组的聊天记录
        /// </summary>
        public bool Delete(string toNo)
        {
            StringBuilder strSql = new StringBuilder();
            // Removes only rows whose ToNo matches. A value that appears only in FromNo is left
            // alone, unlike the check in Exists.
            strSql.Append("delete from  ").Append(TABLENAME);
            strSql.Append(" where ToNo='" + EscapeSql(toNo) + "'");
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
        #endregion

        #region 获取最近聊天
        /// <summary>
        /// 获取最近聊天
        /// </summary>
        public List<historyMessageModel> GetList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * FROM ").Append(TABLENAME);
            // Rows with equal OrderId fall back to newest Mtime first.
            strSql.Append(" ORDER BY OrderId DESC, Mtime DESC");
            DataTable ds = SQLiteHelper.GetDataTable(strSql.ToString());
            return OrgDataSetToList(ds);
        }
        #endregion


        #region 组装对象
        public List<historyMessageModel> OrgDataSetToList(DataTable table)
        {
            // A null or row-less table yields an empty list, never null.
            if (table == null || table.Rows.Count <= 0)
            {
                return new List<historyMessageModel>();

            }
            List<historyMessageModel> _historyMessages = new List<historyMessageModel>();
            int j = table.Rows.Count;
            for (int i = 0; i < j; i++)
            {
                historyMessageModel _historyMessageModel = new historyMessageModel();
                _historyMessageModel.id = int.Parse(table.Rows[i]["Id"].ToString());
                // A database NULL arrives as DBNull.Value, which is not null, so this branch runs
                // and ToNo becomes an empty string.
                if (table.Rows[i]["ToNo"] != null)
                {
                    _historyMessageModel.ToNo = table.Rows[i]["ToNo"].ToString();
                }
                else
                {
                    _historyMessageModel.ToNo = null;
                }
                // Mtime is re-rendered as "yyyy-MM-dd HH:mm:ss", which drops any fraction of a
                // second.
                _historyMessageModel.Mtime = Convert.ToDateTime(table.Rows[i]["Mtime"]).ToString("yyyy-MM-dd HH:mm:ss");
                _historyMessageModel.FromName = (table.Rows[i]["FromName"]).ToString();
                // OrderId is kept as its text form in the model.
                _historyMessageModel.OrderId = (table.Rows[i]["OrderId"]).ToString();
                _historyMessageModel.MessageType = ChatMesTypeConvert.ToEnum(table.Rows[i]["MessageType"].ToString());
                _historyMessageModel.FromNo = table.Rows[i]["FromNo"].ToString();
                _historyMessageModel.Message = table.Rows[i]["Message"].ToString();
                _historyMessages.Add(_historyMessageModel);
            }
            return _historyMessages;
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            // A null value stays null, which string concatenation and string.Format write as empty
            // text. For example, "O'Neil" becomes "O''Neil".
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
