/*
 * Reads and writes chat messages in a local SQLite table named chat. Every SQL statement is built
 * as a string, with apostrophes doubled by EscapeSql, and sent through SQLiteHelper; statements
 * that must apply together are collected in an ArrayList and passed to ExecuteSqlTran. Writes
 * build their row text in GetInsertSql, and reads return DataTables that OrgDataSetToList turns
 * into chatMessageModel lists. The Readed column holds three states used across the class: 0
 * unread, 1 read and 2 revoked. The MsgId, IsServer, ServerMsgId, Key and IsFirst columns are
 * added by InsertMsgIdColumn, so an older table needs that call before Insert or OrgDataSetToList
 * can work on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelriLix.SQLite;
using System.Data;
using Newtonsoft.Json;
using WelriLix.Common.Receive;
using WelriLix.Common;
using System.Web;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Sqlite;
namespace WelriLix.DataAccess.Sqlite
{
    public class chatMessageDAL
    {
        /// <summary>
        /// Table name used by most queries; several statements name chat directly, so a rename has
        /// to change both.
        /// </summary>
        private string TABLENAME = "chat";
        public chatMessageDAL()
        {
        }

        /// <summary>
        /// Doubles each apostrophe so the value stays inside a single-quoted SQL literal, e.g. it's
        /// becomes it''s; null passes through as null.
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// 增加一条数据
        /// </summary>
        public int Insert(IChatMessageModel model)
        {
            // The statement ends with select last_insert_rowid(), so the helper's result is read
            // as the new row id.
            string sql = GetInsertSql(model);
            object obj = SQLiteHelper.ExecuteNonQuery(sql);
            // A null result returns 1 and leaves model.id untouched; otherwise the converted value
            // is written back to model.id as well as returned.
            if (obj == null)
            {
                return 1;
            }
            else
            {
                var id = Convert.ToInt32(obj);
                model.id = id;
                return id;
            }
        }
        public void RevokeMessage(string msgId)
        {
            // Marks the message as revoked by setting Readed to 2, the value GetModel and
            // OrgDataSetToList read back as IsRevoke.
            SQLiteHelper.ExecuteNonQuery(string.Format("update chat set Readed='2' where MsgId='{0}'", EscapeSql(msgId)));
        }

        private string GetInsertSql(IChatMessageModel model)
        {
            // Mtime is normalised by DateTimeUtil before being stored, so stored times follow that
            // helper's format rather than the caller's.
            var mDate = DateTimeUtil.CorrectDateTime(model.Mtime);
            // Messages are stored HTML-decoded, so readers such as getContentMessageList decode
            // again before parsing and stored text never carries entity escapes.
            var message = HttpUtility.HtmlDecode(model.Message);//存储前进行HTML解码
            message = message.Replace("'", "''");
            // Readed starts at 0 for a normal message and 2 for a revoked one, so new messages
            // count as unread; IsServer and IsFirst go in unquoted as 1 or 0, and a null
            // ServerMsgId is stored as an empty string, which is what GetLocalFirstModels looks
            // for.
            var sql = string.Format(@"
insert into chat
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
IsFirst
)
values
(
'{0}','{1}','{2}','{3}','{4}','{5}','{6}',{7},'{8}','{9}',{10}
);select last_insert_rowid();
",
 EscapeSql(model.FromUserNo), EscapeSql(model.ToUserNo), ChatMesTypeConvert.ToString(model.MessageType), message
, mDate, model.IsRevoke ? "2" : "0", EscapeSql(model.MsgId), model.IsServer ? 1 : 0, EscapeSql(model.ServerMsgId ?? string.Empty),
 EscapeSql(model.Key), model.IsFirst ? 1 : 0
);
            return sql;
        }

        /// <summary>
        /// 批量更新消息
        /// </summary>
        /// <param name="models"></param>
        public void UpdateMessage(IEnumerable<IChatMessageModel> models)
        {
            // Each message becomes its own update keyed by MsgId; all of them run in one
            // transaction through ExecuteSqlTran.
            ArrayList alSQLs = new ArrayList();
            string sql = "update chat set Message='{0}' where MsgId='{1}'";
            foreach (var model in models)
            {
                // Decodes and quotes the text the same way GetInsertSql does, so updated rows
                // match the format of inserted ones.
                var message = HttpUtility.HtmlDecode(model.Message);//存储前进行HTML解码
                message = message.Replace("'", "''");
                alSQLs.Add(string.Format(sql, message, EscapeSql(model.MsgId)));
            }
            SQLiteHelper.ExecuteSqlTran(alSQLs);
        }

        /// <summary>
        /// 增加一集合数据
        /// </summary>
        public bool Insert(IEnumerable<IChatMessageModel> modelList)
        {
            bool flag = false;
            ArrayList alSQLs = new ArrayList();
            // Before inserting, rows still at the default MsgId '0' whose Mtime matches an
            // incoming message are removed, so legacy copies of the same messages are replaced
            // rather than duplicated.
            alSQLs.Add(string.Format("delete from chat where MsgId='0' and Mtime in ({0})", string.Join(",", modelList.Select(model =>
            {
                return string.Format("'{0}'", EscapeSql(model.Mtime));
            }))));
            // Rows sharing a MsgId with the batch are deleted too, so re-inserting an existing
            // message overwrites it instead of adding a second row.
            alSQLs.Add(string.Format("delete from chat where MsgId in ({0})", string.Join(",", modelList.Select(model =>
            {
                return string.Format("'{0}'", EscapeSql(model.MsgId));
            }))));
            foreach (var model in modelList)
            {
                string sql = GetInsertSql(model);
                alSQLs.Add(sql);
            }
            // The deletes and all inserts go in one transaction; any exception is swallowed and
            // reported only as false.
            try
            {
                SQLiteHelper.ExecuteSqlTran(alSQLs);
                flag = true;
            }
            catch
            {
                flag = false;
            }
            return flag;
        }

        /// <summary>
        /// 修改已读标记
        /// </summary>
        /// <param name="from"></param>
        /// <returns></returns>
        public int UpdateReaded(string from)
        {
            // Only rows at Readed=0 from this sender change, so revoked messages (Readed=2) stay
            // revoked; a null helper result returns 1, otherwise the converted result is returned.
            object obj = SQLiteHelper.ExecuteNonQuery(
                string.Format("update {0} set Readed=1 where FromUserNo='{1}' and Readed=0", TABLENAME, EscapeSql(from)).ToString());
            if (obj == null)
            {
                return 1;
            }
            else
            {
                return Convert.ToInt32(obj);
            }
        }

        public void UpdateReaded(List<int> msgs)
        {
            StringBuilder strSql = new StringBuilder();
            // Builds an IN list from the ids, e.g. [5,7,9] gives UPDATE chat SET Readed=1 WHERE id
            // IN(5,7,9); the last id closes the bracket instead of adding a comma.
            strSql.AppendFormat("UPDATE {0}", TABLENAME).Append(" SET Readed=1 WHERE id IN(");
            int len = msgs.Count;
            for (int i = 1; i <= len; i++)
            {
                if (i != len)
                {
                    strSql.Append(msgs[i - 1] + ",");
                }
                else
                {
                    strSql.Append(msgs[i - 1] + ")");
                }
            }
            SQLiteHelper.ExecuteNonQuery(strSql.ToString());
        }
        /// <summary>
        /// 升级消息数据库
        /// </summary>
        /// <param name="version"></param>
        public void UpdateDbVersion(int version)
        {
            // Only version 1 does anything; it rebuilds the table by renaming it, creating the
            // seven-column schema, copying rows with SELECT * and dropping the copy, all in one
            // transaction.
            if (version == 1)
            {
                // The copy uses SELECT *, so chatTemp must have exactly these seven columns in
                // this order for the insert to succeed.
                SQLiteHelper.ExecuteSqlTran(new ArrayList() { "alter table chat rename to chatTemp",@"CREATE TABLE chat ( 
                                        id          INTEGER       PRIMARY KEY AUTOINCREMENT
                                                                  NOT NULL,
                                        FromUserNo  CHAR( 50 )    NOT NULL,
                                        ToUserNo    CHAR( 50 )    NOT NULL,
                                        MessageType CHAR( 50 ),
                                        Message     TEXT,
                                        Mtime       DATETIME      NOT NULL,
                                        Readed      INTEGER       DEFAULT 0 
                                    )","INSERT INTO chat SELECT * FROM chatTemp","drop table chatTemp"});
            }
        }

        /// <summary>
        /// 删除一条数据
        /// </summary>
        public bool Delete(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from  ").Append(TABLENAME);
            strSql.Append(" where Id=" + id + "");
            // Returns true when at least one row with this id was deleted.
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
        /// 删除多个用户和时间下的二人会话
        /// </summary>
        /// <returns></returns>
        public bool Delete(string userNo, DateTime? startDate, DateTime? endDate)
        {
            StringBuilder strSql = new StringBuilder();
            // WHERE 1=1 lets each optional filter start with AND; with no user and no dates, every
            // row in the table is deleted.
            strSql.AppendFormat("DELETE FROM {0} WHERE 1=1", TABLENAME);
            if (!string.IsNullOrWhiteSpace(userNo))
                strSql.AppendFormat(" AND (FromUserNo='{0}' OR ToUserNo='{0}')", EscapeSql(userNo));
            if (startDate.HasValue)
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            if (endDate.HasValue)
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", endDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            object rows = SQLiteHelper.ExecuteNonQuery(strSql.ToString());
            // The result only reflects whether the helper returned a value, not how many rows were
            // removed.
            if (rows == null)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 得到一个对象实体
        /// </summary>
        public chatMessageModel GetModel(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * from ").Append(TABLENAME);
            strSql.Append(" where Id=" + Id + "");
            // Unlike OrgDataSetToList, this reads only the original seven columns, keeps Mtime as
            // the stored string and returns null when no row matches.
            chatMessageModel model = new chatMessageModel();
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0)
            {

                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(dt.Rows[0]["id"].ToString());
                }

                model.FromUserNo = dt.Rows[0]["FromUserNo"].ToString();
                model.ToUserNo = dt.Rows[0]["ToUserNo"].ToString();
                model.MessageType = ChatMesTypeConvert.ToEnum(dt.Rows[0]["MessageType"].ToString());
                model.Message = dt.Rows[0]["Message"].ToString();
                if (dt.Rows[0]["Mtime"].ToString() != "")
                {
                    model.Mtime = dt.Rows[0]["Mtime"].ToString();
                }
                model.IsRevoke = dt.Rows[0]["Readed"].ToString() == "2";
                return model;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 获取最新的那一条数据
        /// </summary>
        /// <param name="userNo">为空时取滴出当前唯一一条 不为空时可以取出最新的二人会话</param>
        /// <returns></returns>
        public static IChatMessageModel GetLastModel(string userNo)
        {
            // Highest id wins, so this returns the most recently inserted message that userNo sent
            // or received, or null when there is none.
            var list = OrgDataSetToList<IChatMessageModel>(SQLiteHelper.GetDataTable(string.Format("select * from chat where ToUserNo='{0}' or FromUserNo='{0}' order by id desc limit 1", EscapeSql(userNo))));
            if (list == null || list.Count == 0)
                return null;
            else
                return list[0];
        }

        /// <summary>
        /// 查找二人会话中抱更过的用户集合
        /// </summary>
        /// <returns></returns>
        public List<IChatMessageModel> GetChatUsers()
        {
            // Each distinct sender and recipient pair becomes a model with only those two fields
            // set; an empty table gives null rather than an empty list.
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("select distinct FromUserNo,ToUserNo from {0} order by Mtime desc", TABLENAME));
            if (dt != null && dt.Rows.Count > 0)
            {
                List<IChatMessageModel> list = new List<IChatMessageModel>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    var model = new chatMessageModel();
                    if (dt.Rows[i]["FromUserNo"].ToString() != "")
                    {
                        model.FromUserNo = dt.Rows[i]["FromUserNo"].ToString();
                    }
                    if (dt.Rows[i]["ToUserNo"].ToString() != "")
                    {
                        model.ToUserNo = dt.Rows[i]["ToUserNo"].ToString();
                    }
                    list.Add(model);
                }
                return list;
            }
            return null;
        }

        #region 读取聊天记录
        /// <summary>
        /// 查询未读聊天记录
        /// </summary>
        /// <returns></returns>
        public List<IChatMessageModel> GetUnReadedMessage()
        {
            // Returns every unread message from all senders; revoked rows (Readed=2) are excluded.
            return OrgDataSetToList<IChatMessageModel>(SQLiteHelper.GetDataTable(
               string.Format("SELECT * from {0} WHERE Readed=0", TABLENAME)
             ));
        }

        /// <summary>
        /// 查询单一用户未读聊天记录【数量】
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public int GetUnReadedMessage(string uid)
        {
            int count = 0;
            // Counts unread messages this user sent; 0 is returned when the count column is empty
            // or no row comes back.
            string sql = "SELECT count(id) AS MessageCount from {0} WHERE FromUserNo='{1}' and Readed=0";
            var dt = SQLiteHelper.GetDataTable(string.Format(sql, TABLENAME, EscapeSql(uid)).ToString());
            if (dt.Rows.Count > 0 && dt.Rows[0]["MessageCount"].ToString() != "")
            {
                count = int.Parse(dt.Rows[0]["MessageCount"].ToString());
            }
            return count;
        }

        /// <summary>
        /// 查询单一用户某个数量的未读聊天记录
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public List<IChatMessageModel> GetUnReadedMessage(string uid, int readCount)
        {
            // readCount goes straight into LIMIT, so it caps how many unread messages from this
            // sender are returned, in the table's natural order.
            return OrgDataSetToList<IChatMessageModel>(SQLiteHelper.GetDataTable(
               string.Format("SELECT * from {0} WHERE FromUserNo='{1}' and Readed=0 LIMIT {2}", TABLENAME, EscapeSql(uid), readCount).ToString()
             ));
        }

        /// <summary>
        /// 获取所有未读聊天及对应聊天人
        /// </summary>
        /// <returns></returns>
        public List<IChatMessageModel> GetUnReadedChat()
        {
            // Groups unread rows by sender, e.g. three unread messages from A give one row with
            // FromUserNo A and MessageCount 3.
            DataTable dt = SQLiteHelper.GetDataTable(
                   string.Format("SELECT FromUserNo,COUNT(id) as MessageCount from {0} WHERE Readed=0 GROUP BY FromUserNo", TABLENAME));

            int rowsCount = dt.Rows.Count;
            List<IChatMessageModel> list = new List<IChatMessageModel>();
            for (int i = 0; i < rowsCount; i++)
            {
                var model = new chatMessageModel();
                if (dt.Rows[i]["FromUserNo"].ToString() != "")
                {
                    model.FromUserNo = dt.Rows[i]["FromUserNo"].ToString();
                }
                if (dt.Rows[i]["MessageCount"].ToString() != "")
                {
                    // The count is placed in the Message field as text, so callers read the unread
                    // count from Message rather than message content.
                    model.Message = dt.Rows[i]["MessageCount"].ToString();
                }
                list.Add(model);
            }
            return list;
        }
        #endregion

        /// <summary>
        /// 搜索二人会话中的聊天记录
        /// </summary>
        /// <returns></returns>
        public int GetChatCount(string userNo)
        {
            int count = 0;
            // Counts every message in the conversation, sent or received, including read, unread
            // and revoked rows.
            DataTable dt = SQLiteHelper.GetDataTable(string.Format(@"SELECT COUNT(id) AS MessageCount FROM {0} WHERE FromUserNo='{1}' OR ToUserNo='{1}'", TABLENAME, EscapeSql(userNo)).ToString());
            if (dt.Rows.Count > 0 && dt.Rows[0]["MessageCount"].ToString() != "")
            {
                count = int.Parse(dt.Rows[0]["MessageCount"].ToString());
            }
            return count;
        }

        /// <summary>
        /// 搜索二人会话中的聊天记录
        /// </summary>
        /// <returns></returns>
        public int GetChatCount(string userNo, DateTime? startTime, DateTime? endTime)
        {
            int count = 0;
            StringBuilder strSql = new StringBuilder();
            // Same count as the single-argument overload, narrowed by optional inclusive time
            // bounds compared through the same strftime text format as Delete.
            strSql.AppendFormat(@"SELECT COUNT(id) AS MessageCount FROM {0} WHERE (FromUserNo='{1}' OR ToUserNo='{1}')", TABLENAME, EscapeSql(userNo));
            if (startTime.HasValue)
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", startTime.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            if (endTime.HasValue)
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", endTime.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0 && dt.Rows[0]["MessageCount"].ToString() != "")
            {
                count = int.Parse(dt.Rows[0]["MessageCount"].ToString());
            }
            return count;
        }

        /// <summary>
        /// 获得数据列表
        /// </summary>
        public DataTable GetList(string strWhere)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * FROM ").Append(TABLENAME);
            if (!string.IsNullOrEmpty(strWhere))
            {
                // strWhere is appended as given, so it must already be a valid SQL condition with
                // any quoting done by the caller.
                strSql.Append(" where " + strWhere);
            }

            return SQLiteHelper.GetDataTable(strSql.ToString());
        }

        public List<IChatMessageModel> getAllList()
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("select * FROM ").Append(TABLENAME);
            return OrgDataSetToList<IChatMessageModel>(SQLiteHelper.GetDataTable(strSql.ToString()));


        }

        /// <summary>
        /// 获得前几行数据
        /// </summary>
        public List<IChatMessageModel> GetList(string targetId, int count)
        {
            // Returns only read messages (Readed=1) in the conversation, newest id first, at most
            // count rows.
            return OrgDataSetToList<IChatMessageModel>(
            SQLiteHelper.GetDataTable(string.Format("SELECT * FROM {0} where (FromUserNo='{1}' or ToUserNo='{1}') and Readed=1 ORDER BY id desc limit {2}", TABLENAME, EscapeSql(targetId), count))
            );
        }

        /// <summary>
        /// 获取对应消息id的数据
        /// </summary>
        /// <param name="chatMsgIds"></param>
        /// <returns></returns>
        public List<IChatMessageModel> GetList(IEnumerable<string> chatMsgIds)
        {
            // Fetches the rows whose MsgId matches any of the given ids, each id quoted and joined
            // into one IN list.
            return OrgDataSetToList<IChatMessageModel>(
            SQLiteHelper.GetDataTable(string.Format(@"
select * from chat where MsgId in ({0})", string.Join(",", chatMsgIds.Select(id =>
 {
     return string.Format("'{0}'", EscapeSql(id));
 })))));
        }

        public List<IChatMessageModel> getList(userHistoryModel model)
        {
            StringBuilder strSql = new StringBuilder();
            // Starts with WHERE 1=1 so each optional filter below can be appended with AND in any
            // combination.
            strSql.AppendFormat("SELECT * FROM {0} WHERE 1=1", TABLENAME);
            if (!string.IsNullOrEmpty(model.Message))
            {
                // Text search is a substring LIKE on the stored, already HTML-decoded message.
                strSql.Append(" And Message LIKE '%").Append(EscapeSql(model.Message)).Append("%'");
            }
            if (!string.IsNullOrEmpty(model.UserNo))
            {
                strSql.Append(" AND (FromUserNo='" + EscapeSql(model.UserNo) + "' or");
                strSql.Append(" ToUserNo='" + EscapeSql(model.UserNo) + "')");
            }
            if (model.MessageType != ChatMesType.None)
            {
                strSql.Append(" and MessageType='" + ChatMesTypeConvert.ToString(model.MessageType) + "'");
            }
            if (!string.IsNullOrEmpty(model.Mtime))
            {
                // A single Mtime selects one day-long window, e.g. 2000-01-01 00:00:00 matches
                // times from that instant up to, but not including, the same time a day later.
                var time = DateTime.Parse(model.Mtime.ToString());
                strSql.Append(" and (strftime('%Y-%m-%d %H:%M:%S',Mtime)>='" + time.ToString("yyyy-MM-dd HH:mm:ss") + "'");
                strSql.Append(" and strftime('%Y-%m-%d %H:%M:%S',Mtime)<'" + time.AddDays(1).ToString("yyyy-MM-dd HH:mm:ss") + "')");
            }
            if (!String.IsNullOrEmpty(model.StartDate))
            {
                DateTime sTime = Convert.ToDateTime(model.StartDate.Trim());
                strSql.AppendFormat(" and strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", sTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (!String.IsNullOrEmpty(model.EndDate))
            {
                DateTime sTime = Convert.ToDateTime(model.EndDate.Trim());
                strSql.AppendFormat(" and strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", sTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            strSql.Append(" order by ID asc");
            // Paging applies only when both values are non-zero, e.g. PageIndex 3 and PageSize 20
            // gives limit 20 offset 40; otherwise every matching row is returned in id order.
            if (model.PageIndex != 0 && model.PageSize != 0)
            {
                var pageCount = ((model.PageIndex - 1) * model.PageSize);
                strSql.Append("  limit " + model.PageSize + " offset " + pageCount);
            }

            return OrgDataSetToList<IChatMessageModel>(SQLiteHelper.GetDataTable(strSql.ToString()));

        }

        /// <summary>
        /// 获取文本消息数据
        /// </summary>
        /// <returns></returns>
        private List<IChatMessageModel> getContentMessageList(string content, List<IChatMessageModel> list)
        {
            // An empty search text returns the given list itself; otherwise a new list holds the
            // matches.
            var returnResult = new List<IChatMessageModel>();
            if (string.IsNullOrEmpty(content))
            {
                returnResult = list;
            }
            else
            {
                var data = new ClientMessageData();
                foreach (var l in list)
                {
                    try
                    {
                        // Each message is HTML-decoded and parsed as ClientMessageData JSON;
                        // messages that fail to parse or lack Content are skipped by the empty
                        // catch.
                        data = JsonConvert.DeserializeObject<ClientMessageData>(HttpUtility.HtmlDecode(l.Message));
                        // Messages carrying files are left out, so only text content is searched.
                        if (IsFile(data))
                        {
                            continue;
                        }
                        if (data.Content.Contains(content))
                        {
                            returnResult.Add(l);
                        }

                    }
                    catch
                    {
                    }
                }
            }
            return returnResult;
        }

        public bool IsFile(ClientMessageData data)
        {
            // True only when data has a non-null, non-empty Files collection.
            return data != null && data.Files != null && data.Files.Any();
        }

        /// <summary>
        /// DataSet转换为List
        /// </summary>
        /// <typeparam name="T">实体类名</typeparam>
        /// <param name="dataTable">DataTable</param>
        /// <returns>List</returns>
        public static List<IChatMessageModel> OrgDataSetToList<T>(DataTable dataTable)
        {
            // A null or empty table gives an empty list, never null, so callers can iterate the
            // result directly.
            if (dataTable != null && dataTable.Rows.Count > 0)
            {
                List<IChatMessageModel> list = new List<IChatMessageModel>();
                for (int n = 0; n < dataTable.Rows.Count; n++)
                {
                    // Every row becomes a chatMessageModel whatever T is, and blank id, type,
                    // user, message and time columns leave the model's defaults in place.
                    var model = new chatMessageModel();
                    if (dataTable.Rows[n]["id"].ToString() != "")
                    {
                        model.id = int.Parse(dataTable.Rows[n]["id"].ToString());
                    }
                    if (dataTable.Rows[n]["MessageType"].ToString() != "")
                    {
                        model.MessageType = ChatMesTypeConvert.ToEnum(dataTable.Rows[n]["MessageType"].ToString());
                    }
                    if (dataTable.Rows[n]["FromUserNo"].ToString() != "")
                    {
                        model.FromUserNo = dataTable.Rows[n]["FromUserNo"].ToString();
                    }
                    if (dataTable.Rows[n]["ToUserNo"].ToString() != "")
                    {
                        model.ToUserNo = dataTable.Rows[n]["ToUserNo"].ToString();
                    }
                    if (dataTable.Rows[n]["Message"].ToString() != "")
                    {
                        model.Message = dataTable.Rows[n]["Message"].ToString();
                    }
                    if (dataTable.Rows[n]["Mtime"].ToString() != "")
                    {
                        // Mtime is re-read as a DateTime and written back with millisecond
                        // precision in yyyy-MM-dd HH:mm:ss.fff form.
                        model.Mtime = Convert.ToDateTime(dataTable.Rows[n]["Mtime"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                    }
                    // These columns are read without checks, so the table needs the columns added
                    // by InsertMsgIdColumn or the lookup throws.
                    model.MsgId = dataTable.Rows[n]["MsgId"].ToString();
                    model.IsServer = dataTable.Rows[n]["IsServer"].ToString() == "1";
                    model.ServerMsgId = dataTable.Rows[n]["ServerMsgId"].ToString();
                    model.Key = dataTable.Rows[n]["Key"].ToString();
                    model.IsFirst = dataTable.Rows[n]["IsFirst"].ToString() == "1";
                    // Readed 2 maps to IsRevoke, matching RevokeMessage and GetInsertSql; read and
                    // unread rows both give false.
                    model.IsRevoke = dataTable.Rows[n]["Readed"].ToString() == "2";
                    list.Add(model);
                }
                return list;
            }
            return new List<IChatMessageModel>();
        }

        //向已存在的二人会话记录中添加MsgId列
        public void InsertMsgIdColumn()
        {
            // Adds the five newer columns in one call; a failure, such as a column that already
            // exists, is logged and the method returns normally.
            try
            {
                SQLiteHelper.ExecuteNonQuery(
                @"
ALTER TABLE chat ADD COLUMN MsgId varchar(50) DEFAULT '0';
ALTER TABLE chat ADD COLUMN IsServer int DEFAULT 0;
ALTER TABLE chat ADD COLUMN ServerMsgId varchar(50) DEFAULT '0';
ALTER TABLE chat ADD COLUMN Key varchar(50) DEFAULT '';
ALTER TABLE chat ADD COLUMN IsFirst int DEFAULT 0");
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("二人会话表添加MsgId出现错误", ex);
            }

        }

        //更新二人会话表单的Key
        public void UpdateModelsKey(IEnumerable<string> updateKeyList, string key)
        {
            // Every row holding one of the old keys is switched to the new key, with all updates
            // in one transaction.
            ArrayList alSQLs = new ArrayList();
            foreach (var item in updateKeyList)
            {
                alSQLs.Add(string.Format(@"update chat set Key='{0}' where Key='{1}'", EscapeSql(key), EscapeSql(item)));
            }
            SQLiteHelper.ExecuteSqlTran(alSQLs);
        }

        /// <summary>
        /// 获取本地临时数据和服务器端对应的数据
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="msgIds">服务器端的msgid</param>
        /// <returns></returns>
        public List<IChatMessageModel> GetAndLocalModels(string targetId, params string[] msgIds)
        {
            // Returns local rows (IsServer=0) in this conversation whose ServerMsgId matches one
            // of the given server ids.
            return OrgDataSetToList<IChatMessageModel>(
                SQLiteHelper.GetDataTable(
                string.Format(@"select * from chat where IsServer=0 and (FromUserNo='{0}' or ToUserNo='{0}') and ServerMsgId in ({1})"
               , EscapeSql(targetId), string.Join(",", msgIds.Select(msgId => { return string.Format("'{0}'", EscapeSql(msgId)); })))));
        }

        /// <summary>
        ///获取本地消息拼接为服务器端的消息模型
        /// </summary>
        /// <param name="serviceMsgIds">服务器端的msgid</param>
        /// <returns></returns>
        public List<IChatMessageModel> GetAndLocalModels(IEnumerable<string> serviceMsgIds)
        {
            // Same lookup as the overload above but across all conversations.
            return OrgDataSetToList<IChatMessageModel>(
                SQLiteHelper.GetDataTable(
                string.Format(@"select * from chat where IsServer=0 and ServerMsgId in ({0})"
               , string.Join(",", serviceMsgIds.Select(msgId => { return string.Format("'{0}'", EscapeSql(msgId)); })))));
        }

        /// <summary>
        /// 获取首次消息模型
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        public List<IChatMessageModel> GetLocalFirstModels(string targetId)
        {
            // Local rows in the conversation with an empty ServerMsgId, the value GetInsertSql
            // writes when a model has no ServerMsgId.
            return OrgDataSetToList<IChatMessageModel>(SQLiteHelper.GetDataTable(string.Format(@"select * from chat where IsServer=0 and (FromUserNo='{0}' or ToUserNo='{0}') and ServerMsgId=''", EscapeSql(targetId))));
        }


        /// <summary>
        /// 设置该条消息为首先消息
        /// </summary>
        /// <param name="model"></param>
        public void SetModelFirst(IChatMessageModel model)
        {
            // Flags every row with this MsgId as the first message by setting IsFirst to 1.
            var sql = string.Format("update chat set IsFirst=1 where MsgId='{0}'", EscapeSql(model.MsgId));
            SQLiteHelper.ExecuteNonQuery(sql);
        }

        /// <summary>
        /// 从服务器查询最新的消息记录(获取指定时间前数据)
        /// 如果count为负不限制时间,返回指定时间后的时间信息
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        public List<IChatMessageModel> GetList(string targetId, string time, int count)
        {
            var sql = new StringBuilder();
            sql.Append(@"select * from chat where IsServer=1");
            sql.AppendFormat(" and (FromUserNo='{0}' or ToUserNo='{0}')", EscapeSql(targetId));
            // With no time given, a positive count uses DateTime.MaxValue and any other count uses
            // DateTime.MinValue, so the time bound lets every row through.
            if (string.IsNullOrEmpty(time))
            {
                if (count > 0)
                    time = DateTime.MaxValue.ToString(DateTimeUtil.DateFormat2);
                else
                    time = DateTime.MinValue.ToString(DateTimeUtil.DateFormat2);
            }
            // A positive count returns up to count server rows at or before time, newest first; a
            // negative count returns up to its absolute value at or after time, oldest first, e.g.
            // -10 gives the next ten messages from time on.
            if (count > 0)
            {
                sql.AppendFormat(" and Mtime<='{0}' ORDER BY Mtime DESC limit {1}", EscapeSql(time), count);
            }
            else
            {
                sql.AppendFormat(" and Mtime>='{0}' ORDER BY Mtime ASC limit {1}", EscapeSql(time), Math.Abs(count));
            }
            return OrgDataSetToList<IChatMessageModel>(SQLiteHelper.GetDataTable(sql.ToString()));
        }

        /// <summary>
        /// 获取数据库中所有的首次聊天记录
        /// </summary>
        /// <returns></returns>
        public List<IChatMessageModel> GetOnlyFirstModels()
        {
            // Skips rows still at the default MsgId '0' and groups by conversation partner, using
            // the sender for received messages and the recipient otherwise, so one row comes back
            // per partner.
            return OrgDataSetToList<IChatMessageModel>(
            SQLiteHelper.GetDataTable(string.Format(@"
select 
*
 from chat
WHERE MsgId!='0'
GROUP BY CASE MessageType
when 'receive' THEN FromUserNo
ELSE ToUserNo
END")));
        }
    }
}
