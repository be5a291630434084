/*
 * Reads and writes notice messages in the SQLite noticeMessage table, mostly selected by sender
 * (FromUserNo). Writes build SQL text with quotes doubled by EscapeSql. GetInsertStr makes the
 * insert used by both Insert overloads, and the list Insert first deletes existing copies of the
 * incoming rows, all in one ExecuteSqlTran call. Reads filter by sender, date range, read flag,
 * server flag or MsgId and pass the DataTable to the generic OrgDataSetToList. That method builds
 * noticeMessageModel objects and also replaces the current thread's culture. InsertMsgIdColumn
 * adds the MsgId, IsServer, ServerMsgId, Key and IsFirst columns that GetInsertStr and the reader
 * require.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using WelriLix.SQLite;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Common;
using System.Data;
using System.Web;
using System.Threading;
namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 通知消息数据访问类
    /// </summary>
    public class noticeMessageDAL
    {

        /// <summary>
        /// 表名称
        /// </summary>
        private string TABLENAME = "noticeMessage";

        /// <summary>
        /// 获得新发布消息的最大编号
        /// </summary>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("Id", TABLENAME);
        }

        /// <summary>
        /// 得到消息数量
        /// </summary>
        /// <returns></returns>
        public int GetMaxCount(DateTime? startDate, DateTime? endDate, String userNo)
        {
            StringBuilder strSql = new StringBuilder();
            // Counts one sender's messages; each date bound is optional and inclusive.
            strSql.AppendFormat("SELECT COUNT(id) FROM {0} WHERE FromUserNo='{1}'", TABLENAME, EscapeSql(userNo));
            if (startDate.HasValue)
            {
                // strftime renders the stored Mtime in the same "yyyy-MM-dd HH:mm:ss" layout as
                // the bound. Because the layout has fixed widths and runs from the largest unit to
                // the smallest, the text comparison follows time order.
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            if (endDate.HasValue)
            {
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", endDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());

            // A null table gives 0. Otherwise COUNT returns exactly one row, whose first cell is
            // parsed.
            if (dt == null)
            {
                return 0;
            }

            return int.Parse(dt.Rows[0][0].ToString());
        }

        /// <summary>
        /// 更新数据用
        /// </summary>
        public void UpdateDbVersion(int version)
        {
            // Only version 1 triggers the rebuild; any other value does nothing.
            if (version == 1)
            {
                string table1 = "noticeMessage";
                string table2 = "noticeMessageTemp";
                ArrayList updatelist = new ArrayList();
                updatelist.Add("alter table " + table1 + " rename to " + table2);

                updatelist.Add(@"CREATE TABLE noticeMessage ( 
                                        id          INTEGER       NOT NULL
                                                                  PRIMARY KEY AUTOINCREMENT,
                                        MessageType CHAR( 50 ),
                                        FromUserNo  CHAR( 50 )    NOT NULL,
                                        ToUserNo    TEXT  NOT NULL,
                                        Mtime       DATETIME,
                                        Subject     CHAR( 100 ),
                                        Message     TEXT,
                                        Readed      INTEGER 
                                    )");
                // The copy is positional and the new definition has eight columns. It therefore
                // needs a table that does not yet have the five columns added by
                // InsertMsgIdColumn.
                updatelist.Add("INSERT INTO " + table1 + " SELECT * FROM " + table2);
                updatelist.Add("drop table " + table2);

                SQLiteHelper.ExecuteSqlTran(updatelist);
            }
        }

        /// <summary>
        /// 设置消息为已读
        /// </summary>
        public void UpdateReaded(int id)
        {
            // Readed=1 marks a message as read. GetUnReadedMessage selects only Readed=0, and
            // GetInsertStr stores 2 for revoked messages, so revoked messages never count as
            // unread.
            SQLiteHelper.ExecuteNonQuery(string.Format("update {0} set Readed=1 where id={1}",TABLENAME,id));
        }

        /// <summary>
        /// 得到所有的消息制发人
        /// </summary>
        public List<string> GetNoticeUserLst()
        {
            // Each sender appears once. The non-generic converter returns null, not an empty list,
            // when the table has no notices.
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("select distinct  FromUserNo from noticeMessage"));
            return OrgDataSetToList(dt);
        }

        /// <summary>
        /// 获取最后一条数据
        /// </summary>
        /// <param name="userNo"></param>
        /// <returns></returns>
        public IChatMessageModel GetLastModel(string userNo)
        {
            // The highest id is taken as the latest notice from this sender. When the sender has
            // none, the method returns null.
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("select * from noticeMessage where FromUserNo='{0}' order by id desc limit 1", EscapeSql(userNo)));

            var lstmodel = OrgDataSetToList<IChatMessageModel>(dt);
            if (lstmodel == null || lstmodel.Count == 0)
            {
                return null;
            }

            return lstmodel[0];
        }

        /// <summary>
        /// 增加一条订阅消息
        /// </summary>
        public int Insert(IChatMessageModel model)
        {
            // GetInsertStr already ends with last_insert_rowid(), so a non-null result is taken as
            // the new id and written back into model.id. A null result gives -1, and model.id is
            // left unchanged.
            object obj = SQLiteHelper.ExecuteNonQuery(GetInsertStr(model));
            if (obj == null)
            {
                return -1;
            }

            model.id = Convert.ToInt32(obj);
            return model.id;
        }

        /// <summary>
        /// 批量插入订阅消息
        /// </summary>
        /// <param name="modelList"></param>
        /// <returns></returns>
        public bool Insert(List<IChatMessageModel> modelList)
        {
            bool result = false;
            // The batch begins with two deletes. The first removes rows still holding the default
            // MsgId '0' whose Mtime equals any incoming Mtime. The second removes rows whose MsgId
            // equals any incoming MsgId. The inserts then follow, so sending a list again replaces
            // those rows instead of duplicating them.
            ArrayList arrayList = new ArrayList();

            //先删以前的
            arrayList.Add(string.Format(
                "delete from noticeMessage where MsgId='0' and Mtime in ({0})",
                string.Join(",", modelList.Select(model => string.Format("'{0}'", EscapeSql(model.Mtime))))));


            arrayList.Add(string.Format(
                         "delete from noticeMessage where MsgId in ({0})",
                         string.Join(",", modelList.Select(model => string.Format("'{0}'", EscapeSql(model.MsgId))))));

            foreach (IChatMessageModel item in modelList)
            {
                arrayList.Add(GetInsertStr(item));
            }

            // The deletes and inserts are passed to ExecuteSqlTran together. Any exception is
            // swallowed and reported only as false.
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
        private string GetInsertStr(IChatMessageModel model)
        {
            // The time is normalised and the body is HTML-decoded before its quotes are doubled.
            // With this order, quotes produced by decoding are escaped too.
            string _date = DateTimeUtil.CorrectDateTime(model.Mtime);
            string _message = HttpUtility.HtmlDecode(model.Message);
            _message = _message.Replace("'", "''");
            // Readed is written as '2' for a revoked message and '0' otherwise. IsServer and
            // IsFirst go in unquoted as 1 or 0, and a null ServerMsgId is stored as an empty
            // string. The trailing rowid select is what the single Insert reads back.
            return string.Format(@"
insert into noticeMessage
(
FromUserNo,
ToUserNo,
MessageType,
Message,
Mtime,
Readed,
MsgId,
IsServer,
ServerMsgId,
Key,
IsFirst,
Subject
)
values
(
'{0}','{1}','{2}','{3}','{4}','{5}','{6}',{7},'{8}','{9}',{10},'{11}'
);select last_insert_rowid();
",
                EscapeSql(model.FromUserNo),
                EscapeSql(model.ToUserNo),
                ChatMesTypeConvert.ToString(model.MessageType),
                _message,
                EscapeSql(_date),
                model.IsRevoke ? "2" : "0",
                EscapeSql(model.MsgId),
                model.IsServer ? 1 : 0,
                EscapeSql(model.ServerMsgId ?? string.Empty),
                EscapeSql(model.Key),
                model.IsFirst ? 1 : 0,
                EscapeSql(model.Subject));
        }

        /// <summary>
        /// 清空消息
        /// </summary>
        /// <param name="userNo"></param>
        /// <returns></returns>
        public bool Delete(DateTime? startDate, DateTime? endDate, string userNo)
        {
            StringBuilder strSql = new StringBuilder();
            // Uses the same sender filter and optional inclusive bounds as GetMaxCount, so it
            // removes exactly the rows that method counts.
            strSql.AppendFormat("DELETE FROM {0} WHERE FromUserNo='{1}'", TABLENAME, EscapeSql(userNo));
            if (startDate.HasValue)
            {
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            if (endDate.HasValue)
            {
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", endDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) == null)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// 得到订阅人历史消息
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<IChatMessageModel> GetModel(userHistoryModel model)
        {
            var sql = new StringBuilder();
            // The always-true 1=1 lets each optional filter below be appended with AND, whether or
            // not an earlier filter was added.
            sql.AppendFormat("SELECT * from {0} WHERE 1=1", TABLENAME);
            if (!String.IsNullOrWhiteSpace(model.UserNo))
            {
                sql.AppendFormat(" and FromUserNo='{0}'", EscapeSql(model.UserNo));
            }
            if (!string.IsNullOrEmpty(model.StartDate))
            {
                // Convert.ToDateTime parses with the current thread's culture and throws
                // FormatException on text it cannot read.
                DateTime t = Convert.ToDateTime(model.StartDate.Trim());

                sql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", t.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (!string.IsNullOrEmpty(model.EndDate))
            {
                DateTime t = Convert.ToDateTime(model.EndDate.Trim());
                sql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", t.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            sql.Append(" order by Mtime asc");

            // Paging is applied only when both values are non-zero, and PageIndex counts from 1.
            // For example, PageIndex 3 and PageSize 20 give limit 20 offset 40.
            if (model.PageIndex != 0 && model.PageSize != 0)
            {
                long startlimit = (model.PageIndex - 1) * model.PageSize;
                sql.Append("  limit " + model.PageSize.ToString() + " offset " + startlimit.ToString());
            }
            var ds = SQLiteHelper.GetDataTable(sql.ToString());
            return OrgDataSetToList<noticeMessageModel>(ds);
        }

        /// <summary>
        /// 获取未读消息
        /// </summary>
        /// <returns></returns>
        public List<IChatMessageModel> GetUnReadedMessage()
        {
            var sql = new StringBuilder();
            // Rows with Readed 1 (read) or 2 (revoked, as written by GetInsertStr) are left out.
            sql.AppendFormat("SELECT *  from {0} WHERE  Readed=0", TABLENAME);
            var ds = SQLiteHelper.GetDataTable(sql.ToString());
            return OrgDataSetToList<IChatMessageModel>(ds);
        }

        #region 转化
        /// <summary>
        /// 转化
        /// </summary>
        /// <param name="dataTable"></param>
        /// <returns></returns>
        public List<string> OrgDataSetToList(DataTable dataTable)
        {
            // Unlike the generic overload, an empty result here is null. Rows with an empty
            // FromUserNo are skipped, so the list can be shorter than the table.
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return null;
            }
            List<string> list = new List<string>();
            for (int j = 0; j < dataTable.Rows.Count; j++)
            {
                if (dataTable.Rows[j]["FromUserNo"].ToString() != "")
                {
                    list.Add(dataTable.Rows[j]["FromUserNo"].ToString());
                }
            }
            return list;
        }

        /// <summary>
        /// Each row becomes a noticeMessageModel returned as IChatMessageModel. A null or row-less
        /// table gives an empty list.
        /// </summary>
        public List<IChatMessageModel> OrgDataSetToList<T>(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return new List<IChatMessageModel>();
            }

            // Replaces the calling thread's culture with zh-CN using yyyy-MM-dd date patterns. The
            // change lasts after this method returns and affects later parsing and formatting on
            // the same thread, including the Convert.ToDateTime call below.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN", true) { DateTimeFormat = { ShortDatePattern = "yyyy-MM-dd", FullDateTimePattern = "yyyy-MM-dd HH:mm:ss", LongTimePattern = "HH:mm:ss" } };

            List<IChatMessageModel> messages = new List<IChatMessageModel>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                noticeMessageModel message = new noticeMessageModel();

                // A NULL column reads as empty text, so these checks leave the model's defaults in
                // place instead of parsing.
                if (dataTable.Rows[i]["id"].ToString() != "")
                {
                    message.id = int.Parse(dataTable.Rows[i]["id"].ToString());
                }
                if (dataTable.Rows[i]["MessageType"].ToString() != "")
                {
                    message.MessageType = ChatMesTypeConvert.ToEnum(dataTable.Rows[i]["MessageType"].ToString());
                }
                if (dataTable.Rows[i]["FromUserNo"].ToString() != "")
                {
                    message.FromUserNo = dataTable.Rows[i]["FromUserNo"].ToString();
                }
                if (dataTable.Rows[i]["ToUserNo"].ToString() != "")
                {
                    message.ToUserNo = dataTable.Rows[i]["ToUserNo"].ToString();
                }
                if (dataTable.Rows[i]["Message"].ToString() != "")
                {
                    message.Message = dataTable.Rows[i]["Message"].ToString();
                }
                if (dataTable.Rows[i]["Subject"].ToString() != "")
                {
                    message.Subject = dataTable.Rows[i]["Subject"].ToString();
                }
                if (dataTable.Rows[i]["Mtime"].ToString() != "")
                {
                    // Keeps milliseconds (".fff"), unlike the seconds-only format used when
                    // filtering by date.
                    message.Mtime = Convert.ToDateTime(dataTable.Rows[i]["Mtime"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                }
                // These columns are read without checks. The DataRow indexer throws
                // ArgumentException if InsertMsgIdColumn has not added them. IsServer and IsFirst
                // are true only when their text is exactly "1".
                message.MsgId = dataTable.Rows[i]["MsgId"].ToString();
                message.IsServer = (dataTable.Rows[i]["IsServer"].ToString() == "1");
                message.ServerMsgId = dataTable.Rows[i]["ServerMsgId"].ToString();
                message.Key = dataTable.Rows[i]["Key"].ToString();
                message.IsFirst = (dataTable.Rows[i]["IsFirst"].ToString() == "1");
                messages.Add(message);
            }
            return messages;
        }

        /// <summary>
        /// 为通知消息表添加MsgId等列
        /// </summary>
        public void InsertMsgIdColumn()
        {
            try
            {
                // Sends all five ALTER statements in one call. Any exception, such as one caused
                // by a column that already exists, is logged and not rethrown, so calling this
                // again does not fail at the caller.
                SQLiteHelper.ExecuteNonQuery(@"
ALTER TABLE noticeMessage ADD COLUMN MsgId varchar(50) DEFAULT '0';
ALTER TABLE noticeMessage ADD COLUMN IsServer int DEFAULT 0;
ALTER TABLE noticeMessage ADD COLUMN ServerMsgId varchar(50) DEFAULT '0';
ALTER TABLE noticeMessage ADD COLUMN Key varchar(50) DEFAULT '';
ALTER TABLE noticeMessage ADD COLUMN IsFirst int DEFAULT 0");
            }
            catch (Exception err)
            {
                LogHelper.WriteLog("广播表添加MsgId出现错误", err);
            }
        }
        #endregion

        /// <summary>
        /// 获取指定消息编号的通知消息
        /// </summary>
        /// <param name="chatMsgIds"></param>
        /// <returns></returns>
        public List<IChatMessageModel> GetList(IEnumerable<string> chatMsgIds)
        {
            // Each id is quoted and escaped, then the ids are joined with commas inside the IN
            // list.
            var ds = SQLiteHelper.GetDataTable(string.Format(@"
select * from noticeMessage where MsgId in ({0})", string.Join(",", chatMsgIds.Select(id => string.Format("'{0}'", EscapeSql(id))))));
            return OrgDataSetToList<IChatMessageModel>(ds);
        }

        /// <summary>
        /// 获取本地服务器通知消息
        /// </summary>
        /// <param name="time">起始时间</param>
        /// <param name="count">正数是取不晚于该时间的count条，负数是取不早于该时间的count条</param>
        /// <returns></returns>
        public List<IChatMessageModel> GetList(string time, int count)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select * from noticeMessage where IsServer=1");
            // An empty time is replaced by the widest bound for the direction asked:
            // DateTime.MaxValue when reading backward, DateTime.MinValue otherwise. Every row then
            // passes the time test.
            if (String.IsNullOrEmpty(time))
            {

                if (count > 0)
                {
                    time = DateTime.MaxValue.ToString(DateTimeUtil.DateFormat2);
                }
                else
                {
                    time = DateTime.MinValue.ToString(DateTimeUtil.DateFormat2);
                }
            }

            // A positive count returns the newest notices at or before time. Zero or a negative
            // count returns the oldest at or after it, with LIMIT set to the absolute value. For
            // example, -5 gives 5 rows in ascending time, and 0 gives no rows.
            if (count > 0)
            {
                sql.AppendFormat(" and Mtime<='{0}' ORDER BY Mtime DESC limit {1}", EscapeSql(time), count);
            }
            else
            {
                sql.AppendFormat(" and Mtime>='{0}' ORDER BY Mtime ASC limit {1}", EscapeSql(time), Math.Abs(count));
            }
            var ds = SQLiteHelper.GetDataTable(sql.ToString());
            return OrgDataSetToList<IChatMessageModel>(ds);
        }

        /// <summary>
        /// 设置消息为第一条
        /// </summary>
        /// <param name="model"></param>
        public void SetModelFirst(IChatMessageModel model)
        {
            // Marks every row carrying this MsgId; the model's other fields are not used.
            SQLiteHelper.ExecuteNonQuery(string.Format("update noticeMessage set IsFirst=1 where MsgId='{0}'", EscapeSql(model.MsgId)));
        }

        /// <summary>
        /// 更新现有的key
        /// </summary>
        /// <param name="updateKeyList"></param>
        /// <param name="key"></param>
        public void UpdateModelsKey(IEnumerable<string> updateKeyList, string key)
        {
            var arrayList = new ArrayList();
            foreach (var item in updateKeyList)
            {
                // One statement per old key, each moving every row with that key to the new key.
                // The batch runs through ExecuteSqlTran without a catch, so errors reach the
                // caller.
                arrayList.Add(string.Format("update noticeMessage set Key='{0}' where Key='{1}'", EscapeSql(key), EscapeSql(item)));
            }
            SQLiteHelper.ExecuteSqlTran(arrayList);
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
    }
}
