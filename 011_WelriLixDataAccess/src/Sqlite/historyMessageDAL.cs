/*
 * Stores, changes and reads chat history rows in the SQLite table named by TABLENAME, building
 * every statement as text and running it through SQLiteHelper. Text values are made safe for SQL
 * by doubling single quotes, and message bodies are HTML-decoded before they are stored. Rows are
 * keyed by id and grouped by the ToNo column. OrderId decides which conversation sorts first:
 * Update(targetId) raises it and GetList sorts on it. UpdateDbVersion rebuilds the table with the
 * column layout that OrgDataSetToList expects to read back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SQLite;
using WelriLix.SQLite;
using WelriLix.PlainObject;
using WelriLix.Common;
using System.Collections;
using System.Web;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.DataAccess.Sqlite
{
    public class historyMessageDAL
    {
        public const string TABLENAME = "historyMessage";

        public historyMessageDAL()
        { }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a '...' SQL literal; for example
        /// O'Neil becomes O''Neil, which SQLite reads back as O'Neil. A null stays null, and string
        /// concatenation or string.Format then inserts it as empty text.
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
            return SQLiteHelper.GetMaxID("Id", TABLENAME);
        }
        /// <summary>
        ///是否存在该记录

        /// </summary>
        public bool Exists(string to)
        {
            // The same escaped value fills both {1} slots, so the check is true when the id
            // appears as either the recipient or the sender of any row.
            return SQLiteHelper.Exists(string.Format("select count(1) from {0} where ToNo='{1}' OR FromNo='{1}'", TABLENAME, Escape(to)));
        }

        /// <summary>
        /// 增加一条数据

        /// </summary>
        public int Insert(historyMessageModel model)
        {
            // The time is passed through DateTimeUtil.CorrectDateTime before it is written into
            // the statement.
            string mtime = DateTimeUtil.CorrectDateTime(model.Mtime);

            StringBuilder strSql = new StringBuilder();
            // The message is decoded before its quotes are doubled, so a quote that only appears
            // after decoding (for example &#39;) is escaped too; doing the two steps the other way
            // round would leave that quote unescaped.
            var decodeStr = HttpUtility.HtmlDecode(model.Message);
            decodeStr = decodeStr.Replace("'", "''");

            strSql.Append("insert into ").Append(TABLENAME);
            strSql.Append(" (FromNo,FromName,ToNo,Message,Mtime,MessageType)");
            strSql.Append(" values (");
            strSql.Append("'" + Escape(model.FromNo) + "','" + Escape(model.FromName) + "','");
            strSql.Append(Escape(model.ToNo) + "','" + decodeStr + "','" + mtime + "','" + model.MessageType.ToString() + "')");
            // The insert and a last_insert_rowid query go to the helper as one batch. A null
            // result makes the method return 1; any other result is converted to int and returned.
            strSql.Append(";select last_insert_rowid();");
            object obj = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            if (obj == null)
                return 1;
            else
                return Convert.ToInt32(obj);

        }

        public void UpdateDbVersion(int version)
        {
            // Only version 1 has a migration; any other number does nothing. The migration renames
            // the old table, creates the new layout, copies the rows across and drops the old
            // copy, and all four statements are handed to ExecuteSqlTran together in that order.
            if (version == 1)
            {
                string sql1 = "alter table historyMessage rename to historyMessageTemp";
                string sql2 = @"CREATE TABLE historyMessage ( 
                                        id          INTEGER       PRIMARY KEY AUTOINCREMENT
                                                                  NOT NULL,
                                        Mtime       DATETIME,
                                        Message     TEXT,
                                        FromNo      CHAR( 50 ),
                                        ToNo        CHAR( 100 ),
                                        FromName    CHAR( 100 ),
                                        MessageType CHAR( 50 ),
                                        OrderId     INTEGER       DEFAULT 0 
                                    )";
                // INSERT with SELECT * and no column list needs the old table to have exactly
                // these eight columns in this same order, or SQLite rejects the copy.
                string sql3 = "INSERT INTO historyMessage SELECT * FROM historyMessageTemp";
                string sql4 = "drop table historyMessageTemp";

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
        /// 更新一条数据

        /// </summary>
        public bool Update(historyMessageModel model)
        {
            string update = "update {0} SET FromNo='{1}',FromName='{2}',Message='{3}',Mtime='{4}',MessageType='{5}',ToNo='{6}' Where id={7} ";
            string mtime = DateTimeUtil.CorrectDateTime(model.Mtime);

            var decodeStr = HttpUtility.HtmlDecode(model.Message);
            decodeStr = decodeStr.Replace("'", "''");
            if (SQLiteHelper.ExecuteNonQuery(string.Format(update, TABLENAME, Escape(model.FromNo), Escape(model.FromName), decodeStr, mtime, model.MessageType, Escape(model.ToNo), model.id)) > 0)
                return true;
            else
                return false;
        }

        public bool Update(string toid, string fromName)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("update ").Append(TABLENAME).Append(" set ");
            strSql.Append("FromName='" + Escape(fromName) + "'");
            strSql.Append(" where ToNo='" + Escape(toid) + "' ");

            if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
                return true;
            else
                return false;
        }

        public bool Update(string targetId)
        {
            StringBuilder strSql = new StringBuilder();
            // Gives every row of the conversation one more than the largest OrderId in the whole
            // table. For example, if the largest is 3, that conversation's rows become 4, so
            // GetList's ORDER BY OrderId DESC lists it first.
            strSql.Append("UPDATE ").Append(TABLENAME).Append(" SET OrderId=1+(SELECT max(OrderId) FROM ").Append(TABLENAME);
            strSql.Append(") where ToNo='" + Escape(targetId) + "' ");

            if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
                return true;
            else
                return false;
        }

        public bool Delete(string toNo)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from  ").Append(TABLENAME);
            strSql.Append(" where ToNo='" + Escape(toNo) + "'");
            if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 获得数据列表

        /// </summary>
        public List<historyMessageModel> GetList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * FROM ").Append(TABLENAME);
            strSql.Append(" ORDER BY OrderId DESC, Mtime DESC");

            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            return OrgDataSetToList(dt);
        }

        /// <summary>
        /// 把数据集转化为映射实体

        /// </summary>
        public List<historyMessageModel> OrgDataSetToList(DataTable table)
        {
            // A null or empty table gives an empty list, not null.
            if (table == null || table.Rows.Count <= 0)
                return new List<historyMessageModel>();

            List<historyMessageModel> lst = new List<historyMessageModel>();

            for (int i = 0, len = table.Rows.Count; i < len; i++)
            {
                historyMessageModel entry1 = new historyMessageModel();
                entry1.id = int.Parse(table.Rows[i]["Id"].ToString());

                if (table.Rows[i]["ToNo"] != null)
                    entry1.ToNo = table.Rows[i]["ToNo"].ToString();
                else
                    entry1.ToNo = null;
                // Mtime is converted to a DateTime and then written back as text in yyyy-MM-dd
                // HH:mm:ss form, so fractional seconds are dropped.
                entry1.Mtime = Convert.ToDateTime(table.Rows[i]["Mtime"]).ToString("yyyy-MM-dd HH:mm:ss");
                entry1.FromName = table.Rows[i]["FromName"].ToString();
                entry1.OrderId = table.Rows[i]["OrderId"].ToString();
                entry1.MessageType = ChatMesTypeConvert.ToEnum(table.Rows[i]["MessageType"].ToString());
                entry1.FromNo = table.Rows[i]["FromNo"].ToString();
                entry1.Message = table.Rows[i]["Message"].ToString();
                lst.Add(entry1);
            }
            return lst;
        }
    }
}
