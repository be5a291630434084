/*
 * Stores and reads group chat messages in the SQLite table groupchat, building each SQL statement
 * as text with every string value passed through EscapeLiteral or quote doubling. Messages move
 * between IChatMessageModel objects and rows: GetInsertSql turns one model into an insert, and
 * OrgDataSetToList maps result rows back to groupMessageModel instances. The Readed column holds
 * the state of a message: 0 unread, 1 read and 2 revoked. InsertMsgIdColumn must have run before
 * OrgDataSetToList, or any insert, since both use the MsgId, IsServer, ServerMsgId, Key and
 * IsFirst columns it adds. Batches go through SQLiteHelper.ExecuteSqlTran so that they run as one
 * unit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WelriLix.SQLite;
using System.Data;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.DataAccess.Sqlite
{
    /// <summary>
    /// 数据访问层 - groupMessage相关
    /// </summary>
    public class groupMessageDAL
    {
        /// <summary>
        /// Only some statements read this field: Clear, RevokeMessage, the insert and several
        /// queries write groupchat directly, so a table rename has to change both.
        /// </summary>
        private string TABLENAME = "groupchat";

        /// <summary>
        /// 转义SQL字符串常量中的单引号
        /// </summary>
        private static string EscapeLiteral(string value)
        {
            // Doubles every single quote so the value can sit inside '...' in SQL, e.g. O'Neil
            // becomes O''Neil; a null input stays null and interpolates as nothing.
            return value?.Replace("'", "''");
        }

        /// <summary>
        /// 查询表中最大ID
        /// </summary>
        /// <returns>最大ID</returns>
        public int GetMaxId()
        {
            return SQLiteHelper.GetMaxID("Id", TABLENAME);
        }

        /// <summary>
        /// 检测数据是否存在
        /// </summary>
        /// <param name="Id">ID</param>
        /// <returns>是否存在</returns>
        public bool Exists(int Id)
        {
            StringBuilder strSql = new StringBuilder();
            // Counts the matching rows by primary key; SQLiteHelper.Exists decides how that count
            // becomes a bool.
            strSql.Append("select count(1) from ").Append(TABLENAME);
            strSql.Append(" where Id=" + Id.ToString());
            return SQLiteHelper.Exists(strSql.ToString());
        }

        /// <summary>
        /// 范例：清空表
        /// </summary>
        public void Clear()
        {
            SQLiteHelper.ExecuteNonQuery("DELETE FROM groupchat");
        }

        public int Insert(IChatMessageModel model)
        {
            // The insert text ends with select last_insert_rowid(), and the helper's result is
            // taken as the new row id.
            var result = SQLiteHelper.ExecuteNonQuery(GetInsertSql(model));
            if (result == null)
            {
                return 1;
            }
            int id = Convert.ToInt32(result);
            // Writes the new id back onto the caller's model so later calls can address the row.
            model.id = id;
            return id;
        }
        public void RevokeMessage(string msgId)
        {
            // Revocation keeps the row and sets Readed to 2; the mapping methods later read that
            // value back as IsRevoke.
            SQLiteHelper.ExecuteNonQuery(string.Format("update groupchat set Readed='2' where MsgId='{0}'",EscapeLiteral(msgId)));
        }

        private string GetInsertSql(IChatMessageModel model)
        {
            string time = EscapeLiteral(DateTimeUtil.CorrectDateTime(model.Mtime));
            // The message is HTML-decoded before storage and its quotes are doubled by hand
            // instead of through EscapeLiteral.
            string message = System.Web.HttpUtility.HtmlDecode(model.Message);
            message = message.Replace("'", "''");
            // IsServer and IsFirst go in unquoted as 1 or 0, Readed is '2' for a revoked model and
            // '0' otherwise, and a null ServerMsgId becomes an empty string, which
            // GetLocalFirstModels looks for.
            var sql = $@"
insert into groupchat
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
'{EscapeLiteral(model.FromUserNo)}','{EscapeLiteral(model.ToUserNo)}','{ChatMesTypeConvert.ToString(model.MessageType)}','{message}',
'{time}','{(model.IsRevoke?"2":"0")}','{EscapeLiteral(model.MsgId)}',{(model.IsServer?1:0)},'{EscapeLiteral(model.ServerMsgId??string.Empty)}','{EscapeLiteral(model.Key)}',{(model.IsFirst?1:0)}
);select last_insert_rowid();
";
            return sql;
        }
        public void UpdateMessage(IEnumerable<IChatMessageModel> models)
        {
            ArrayList result = new ArrayList();
            // Builds one update per model keyed on MsgId, then runs them all in a single
            // ExecuteSqlTran call.
            string sql = "update groupchat set Message='{0}' where MsgId='{1}'";
            foreach(var model in models)
            {
                string message = System.Web.HttpUtility.HtmlDecode(model.Message);
                message = message.Replace("'", "''");
                result.Add(string.Format(sql,message,EscapeLiteral(model.MsgId)));
            }
            SQLiteHelper.ExecuteSqlTran(result);
        }

        public bool Insert(IEnumerable<IChatMessageModel> modelList)
        {

            bool result = false;
            ArrayList arraylist = new ArrayList();
            // Before inserting, rows whose MsgId is still the column default '0' and whose Mtime
            // matches an incoming message are removed.
            arraylist.Add($"delete from groupchat where MsgId='0' and Mtime in ({string.Join(",",modelList.Select(model=>$"'{EscapeLiteral(model.Mtime)}'"))})");
            // Rows with an incoming MsgId are removed too, so inserting a message that already
            // exists replaces it rather than duplicating it.
            arraylist.Add($"delete from groupchat where MsgId in ({string.Join(",", modelList.Select(model => $"'{EscapeLiteral(model.MsgId)}'"))})");
            foreach (IChatMessageModel model in modelList)
            {
                string InsertSql = GetInsertSql(model);

                arraylist.Add(InsertSql);
            }
            try
            {
                // The two deletes and all the inserts run in one transaction; any exception is
                // swallowed and reported only as a false return.
                SQLiteHelper.ExecuteSqlTran(arraylist);
                result = true;
            }
            catch
            {
                result = false;
            }
            return result;
        }
        /// <summary>
        /// 修改已读状态
        /// </summary>
        public void UpdateReaded(string groupid,string time,string message)
        {
            // Marks read only the row that matches group, time and exact message text together.
            SQLiteHelper.ExecuteNonQuery(string.Format("update {0} set Readed=1 where ToUserNo='{1}' and MTime='{2}' and Message='{3}'", TABLENAME, EscapeLiteral(groupid), EscapeLiteral(time), EscapeLiteral(message)).ToString());
        }


        public void UpdateDbVersion(int version)
        {
            // Only version 1 triggers a migration; any other value does nothing.
            if (version == 1)
            {
                var arraylist = new ArrayList();
                // The table is rebuilt by renaming it, creating the new layout, copying the rows
                // and dropping the copy, all in one transaction.
                arraylist.Add("alter table groupchat rename to groupchatTemp");
                arraylist.Add(@"CREATE TABLE groupchat ( 
                                    id          INTEGER       PRIMARY KEY AUTOINCREMENT
                                                              NOT NULL,
                                    MessageType CHAR( 50 ),
                                    FromUserNo  CHAR( 50 )    NOT NULL,
                                    ToUserNo    CHAR( 100 )    NOT NULL,
                                    Message     TEXT,
                                    Mtime       DATETIME      NOT NULL,
                                    Readed      INTEGER 
                                )");
                // SELECT * copies by column position, so the old table must have exactly the same
                // columns, in the same order, as the new one.
                arraylist.Add("INSERT INTO groupchat SELECT * FROM groupchatTemp");
                arraylist.Add("drop table groupchatTemp");
                SQLiteHelper.ExecuteSqlTran(arraylist);

            }
        }

        public int UpdateReaded(string groupid)
        {
            // Readed!=1 also matches revoked rows (Readed=2), so this call sets them to 1 as well.
            var result = SQLiteHelper.ExecuteNonQuery(string.Format("update {0} set Readed=1 where ToUserNo='{1}' and Readed!=1", TABLENAME, EscapeLiteral(groupid)).ToString());
            if (result != null)
            {
                return Convert.ToInt32(result);
            }
            return 1;
        }
        public void UpdateReaded(List<int> msgs)
        {
            StringBuilder strsql = new StringBuilder();
            // For msgs [4,7] the loop gives UPDATE groupchat SET Readed=1 WHERE id IN(4,7): every
            // id but the last is followed by a comma, and the last one closes the parenthesis.
            strsql.AppendFormat("UPDATE {0}", TABLENAME).Append(" SET Readed=1 WHERE id IN(");
            int size = msgs.Count;
            for (int i = 1; i <= size; i++)
            {
                if (i != size) { strsql.Append(msgs[i - 1] + ","); }
                else { strsql.Append(msgs[i - 1] + ")"); }
            }
            SQLiteHelper.ExecuteNonQuery(strsql.ToString());


        }
        /// <summary>
        /// 删除一条数据
        /// </summary>
        /// <param name="id">ID</param>
        public bool Delete(int id)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("delete from  ").Append(TABLENAME);
            strSql.Append(" where Id=" + id.ToString());
            // Returns true only when at least one row was deleted.
            if (SQLiteHelper.ExecuteNonQuery(strSql.ToString()) > 0)
            {
                return true;
            }
            return false;
        }




        public bool Delete(string userNo, DateTime? startDate, DateTime? endDate)
        {
            var sql = new StringBuilder();
            // Removes every message in one group, optionally limited to a time window.
            sql.AppendFormat("DELETE FROM {0} WHERE ToUserNo='{1}'", TABLENAME, EscapeLiteral(userNo));
            if (startDate != null)
            {
                // strftime rewrites Mtime as yyyy-MM-dd HH:mm:ss text so that it compares in order
                // against the bound formatted the same way; both bounds are inclusive, and a null
                // bound is left out.
                sql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", ((DateTime)startDate).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (endDate != null)
            {
                sql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", ((DateTime)endDate).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            var result = SQLiteHelper.ExecuteNonQuery(sql.ToString());
            // The result is tested only for null, so a delete that matches no rows still returns
            // true.
            if (result == null)
            {
                return false;
            }
            return true;
        }




        /// <summary>
        /// 获取消息列表
        /// </summary>
        public List<IChatMessageModel> GetLastMessageBy(List<string> groupIds)
        {
            // An empty list returns null rather than an empty list.
            if (groupIds.Count < 1)
            {
                return null;
            }
            List<IChatMessageModel> model = null;
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT * FROM ").Append(TABLENAME);
            strSql.Append(" WHERE ToUserNo IN ('");
            // Each id except the one equal to the last element is followed by ','; that last value
            // closes the list with '), e.g. [a,b] gives IN ('a','b').
            string last = groupIds[groupIds.Count - 1];
            foreach (string groupId in groupIds)
            {
                if (groupId != last)
                {
                    strSql.Append(EscapeLiteral(groupId)).Append("','");
                }
                else
                {
                    strSql.Append(EscapeLiteral(groupId)).Append("')");
                }
            }
            // GROUP BY with SELECT * and no aggregate returns one row per ToUserNo, and SQLite
            // chooses which row supplies its columns.
            strSql.Append(" GROUP BY ToUserNo");
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());

            groupMessageModel md = null;
            if (dt.Rows.Count > 0)
            {
                model = new List<IChatMessageModel>();
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    md = new groupMessageModel();
                    // Only the core fields are mapped here; MsgId, Key and the flags stay at their
                    // model defaults.
                    if (dt.Rows[i]["id"].ToString() != "")
                    {
                        md.id = int.Parse(dt.Rows[i]["id"].ToString());
                    }
                    md.MessageType = ChatMesTypeConvert.ToEnum(dt.Rows[i]["MessageType"].ToString());
                    md.FromUserNo = dt.Rows[i]["FromUserNo"].ToString();
                    md.ToUserNo = dt.Rows[i]["ToUserNo"].ToString();
                    md.Message = dt.Rows[i]["Message"].ToString();
                    md.Mtime = dt.Rows[i]["Mtime"].ToString();
                    md.IsRevoke = dt.Rows[i]["Readed"].ToString() == "2";
                    model.Add(md);
                }
            }

            // Null when no rows matched.
            return model;
        }
        /// <summary>
        /// 范例：按条件获取群会话最新消息
        /// </summary>
        public groupMessageModel GetLastMessageBy(string touserno)
        {
            StringBuilder strSql = new StringBuilder();
            strSql.Append("SELECT * from  ").Append(TABLENAME);
            // The highest id is the most recently inserted row of that group.
            strSql.Append(" where ToUserNo='").Append(EscapeLiteral(touserno)).Append("' ORDER BY id DESC LIMIT 1");
            groupMessageModel model = new groupMessageModel();
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["id"].ToString() != "")
                {
                    model.id = int.Parse(dt.Rows[0]["id"].ToString());
                }
                model.MessageType = ChatMesTypeConvert.ToEnum(dt.Rows[0]["MessageType"].ToString());
                model.FromUserNo = dt.Rows[0]["FromUserNo"].ToString();
                model.ToUserNo = dt.Rows[0]["ToUserNo"].ToString();
                model.Message = dt.Rows[0]["Message"].ToString();
                model.Mtime = dt.Rows[0]["Mtime"].ToString();
                model.IsRevoke = dt.Rows[0]["Readed"].ToString() == "2";
            }
            else
            {
                // Null tells the caller that the group has no messages.
                return null;
            }
            return model;
        }

        /// <summary>
        /// 范例：按群获取未读消息条数
        /// </summary>
        public List<IChatMessageModel> GetUnReadedChat()
        {
            // Counts the unread rows (Readed=0) in each group.
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("SELECT ToUserNo,count(id) as MessageCount from {0} WHERE Readed=0 GROUP BY ToUserNo", TABLENAME));
            List<IChatMessageModel> model = new List<IChatMessageModel>();
            int count = dt.Rows.Count; //总记录数
            for (int i = 0; i < count; i++)
            {
                chatMessageModel m = new chatMessageModel();
                if (dt.Rows[i]["ToUserNo"].ToString() != "")
                {
                    // Group id and count are returned inside chatMessageModel fields: FromUserNo
                    // holds the group, and Message holds the count as text, e.g. "3".
                    m.FromUserNo = dt.Rows[i]["ToUserNo"].ToString();
                }
                if (dt.Rows[i]["MessageCount"].ToString() != "")
                {
                    m.Message = dt.Rows[i]["MessageCount"].ToString();
                }
                model.Add(m);
            }
            return model;
        }
        /// <summary>
        /// 范例：获取未读的消息
        /// </summary>
        public List<IChatMessageModel> GetUnReadedMessage()
        {
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("SELECT *  from {0} WHERE  Readed=0", TABLENAME).ToString());
            return OrgDataSetToList<IChatMessageModel>(dt);
        }
        /// <summary>
        /// 获取房间未读条数
        /// </summary>
        public int GetUnReadedMessage(string groupid)
        {
            string sql = "SELECT count(id) AS MessageCount from {0} WHERE ToUserNo='{1}' and Readed=0";
            int count = 0;
            DataTable dt = SQLiteHelper.GetDataTable(string.Format(sql, TABLENAME, EscapeLiteral(groupid)).ToString());
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["MessageCount"].ToString() != "")
                {
                    count = int.Parse(dt.Rows[0]["MessageCount"].ToString());
                }
            }
            return count;
        }

        public List<IChatMessageModel> GetUnReadedMessage(string groupid, int readCount)
        {
            // Returns at most readCount unread rows of the group, with no ORDER BY.
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("SELECT * from {0} WHERE ToUserNo='{1}' and Readed=0 LIMIT {2}", TABLENAME, EscapeLiteral(groupid), readCount).ToString());
            return OrgDataSetToList<IChatMessageModel>(dt);
        }
        /// <summary>
        /// 获取群消息数
        /// </summary>
        public int GetGroupCount(string userNo, DateTime? startTime, DateTime? endTime)
        {
            int count = 0;
            StringBuilder strSql = new StringBuilder();
            // Uses the same group filter and inclusive strftime time window as the ranged Delete.
            strSql.AppendFormat("SELECT COUNT(id) AS MessageCount FROM {0} WHERE ToUserNo='{1}'", TABLENAME, EscapeLiteral(userNo));
            if (startTime != null)
            {
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", ((DateTime)startTime).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (endTime != null)
            {
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", ((DateTime)endTime).ToString("yyyy-MM-dd HH:mm:ss"));
            }
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            if (dt.Rows.Count > 0)
            {
                if (dt.Rows[0]["MessageCount"].ToString() != "")
                {
                    count = int.Parse(dt.Rows[0]["MessageCount"].ToString());
                }
            }
            return count;
        }


        /// <summary>
        /// 获取群会话近n条消息
        /// </summary>
        public List<IChatMessageModel> GetList(string groupId,int count)
        {
            // Only read rows (Readed=1), newest id first, up to count rows.
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("SELECT * FROM {0} where ToUserNo='{1}' and Readed=1 ORDER BY id desc limit {2}",TABLENAME,EscapeLiteral(groupId),count));
            return OrgDataSetToList<IChatMessageModel>(dt);
        }

        public List<IChatMessageModel> GetList(userHistoryModel model)
        {
            StringBuilder strSql = new StringBuilder();
            // where 1=1 lets every optional filter below start with AND.
            strSql.AppendFormat("Select * from {0} where 1=1", TABLENAME);
            if (!string.IsNullOrEmpty(model.Message))
            {
                // The search text goes inside LIKE '%...%', so any % or _ in it also act as
                // wildcards.
                strSql.Append(" And Message LIKE '%").Append(EscapeLiteral(model.Message)).Append("%'");
            }
            if (!string.IsNullOrEmpty(model.UserNo))
            {
                strSql.AppendFormat(" AND ToUserNo='{0}'", EscapeLiteral(model.UserNo));
            }
            if (model.MessageType != ChatMesType.None)
            {
                strSql.AppendFormat(" AND MessageType='{0}'", ChatMesTypeConvert.ToString(model.MessageType));
            }

            if (!string.IsNullOrEmpty(model.StartDate))
            {
                // Convert.ToDateTime throws a FormatException on text it cannot parse as a date.
                DateTime start = Convert.ToDateTime(model.StartDate.Trim());
                strSql.AppendFormat(" and strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", start.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (!string.IsNullOrEmpty(model.EndDate))
            {
                DateTime end = Convert.ToDateTime(model.EndDate.Trim());
                strSql.AppendFormat(" and strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", end.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            strSql.Append(" ORDER BY ID asc");
            // Paging applies only when both values are non-zero; otherwise every matching row is
            // returned. PageIndex 3 with PageSize 20 gives limit 20 offset 40.
            if (model.PageIndex != 0 && model.PageSize != 0)
            {
                long skipSize = (model.PageIndex - 1) * model.PageSize;
                strSql.AppendFormat(" limit {0} offset {1}", model.PageSize, skipSize);
            }



            DataTable dtNew = SQLiteHelper.GetDataTable(strSql.ToString());
            return OrgDataSetToList<IChatMessageModel>(dtNew);
        }

        /// <summary>
        /// Keeps the messages whose HTML-decoded Message parses as ClientMessageData JSON and whose
        /// Content contains the text; an empty text returns the same list instance.
        /// </summary>
        private List<IChatMessageModel> getContentMessageList(string content, List<IChatMessageModel> list)
        {
            List<IChatMessageModel> newList = new List<IChatMessageModel>();
            if (string.IsNullOrEmpty(content))
                newList = list;
            else
            {
                ClientMessageData cmd = new ClientMessageData();
                foreach (var item in list)
                {
                    try
                    {
                        cmd = Newtonsoft.Json.JsonConvert.DeserializeObject<ClientMessageData>(System.Web.HttpUtility.HtmlDecode(item.Message));
                        if (cmd.Content.Contains(content))
                            newList.Add(item);
                    }
                    catch { }
                }
            }
            return newList;
        }
        /// <summary>
        /// 转换数据DataSet为List
        /// </summary>
        /// <param name="dataTable"></param>
        public List<IChatMessageModel> OrgDataSetToList<T>(DataTable dataTable)
        {
            List<IChatMessageModel> models = new List<IChatMessageModel>();
            // A null or empty table gives an empty list, not null.
            if (dataTable == null || dataTable.Rows.Count <= 0)
            {
                return models;
            }

            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                // Every row becomes a groupMessageModel; empty id, type, user and message fields
                // keep the model defaults.
                groupMessageModel model = new groupMessageModel();
                if (dataTable.Rows[i]["id"].ToString() != "")
                {
                    model.id = int.Parse(dataTable.Rows[i]["id"].ToString());
                }
                if (dataTable.Rows[i]["MessageType"].ToString() != "")
                {
                    model.MessageType = ChatMesTypeConvert.ToEnum(dataTable.Rows[i]["MessageType"].ToString());
                }
                if (dataTable.Rows[i]["FromUserNo"].ToString() != "")
                {
                    model.FromUserNo = dataTable.Rows[i]["FromUserNo"].ToString();
                }
                if (dataTable.Rows[i]["ToUserNo"].ToString() != "")
                {
                    model.ToUserNo = dataTable.Rows[i]["ToUserNo"].ToString();
                }
                if (dataTable.Rows[i]["Message"].ToString() != "")
                {
                    model.Message = dataTable.Rows[i]["Message"].ToString();
                }
                if (dataTable.Rows[i]["Mtime"].ToString() != "")
                {
                    // Mtime is normalised to yyyy-MM-dd HH:mm:ss.fff whatever form it was stored
                    // in.
                    model.Mtime = Convert.ToDateTime(dataTable.Rows[i]["Mtime"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                }
                // These columns are read without a check, so a table without them makes DataRow
                // indexing throw an ArgumentException.
                model.MsgId = dataTable.Rows[i]["MsgId"].ToString();
                model.IsServer = dataTable.Rows[i]["IsServer"].ToString() == "1";
                model.ServerMsgId = dataTable.Rows[i]["ServerMsgId"].ToString();
                model.Key = dataTable.Rows[i]["Key"].ToString();
                model.IsFirst = dataTable.Rows[i]["IsFirst"].ToString() == "1";
                model.IsRevoke = dataTable.Rows[i]["Readed"].ToString() == "2";
                models.Add(model);
            }
            return models;
        }
        public void InsertMsgIdColumn()
        {
            try
            {
                // Adds the id and sync columns; rows already in the table get MsgId '0', which the
                // batch insert and GetOnlyFirstModels treat as having no id.
                SQLiteHelper.ExecuteNonQuery(@"
ALTER TABLE groupchat ADD COLUMN MsgId varchar(50) DEFAULT '0';
ALTER TABLE groupchat ADD COLUMN IsServer int DEFAULT 0;
ALTER TABLE groupchat ADD COLUMN ServerMsgId varchar(50) DEFAULT '0';
ALTER TABLE groupchat ADD COLUMN Key varchar(50) DEFAULT '';
ALTER TABLE groupchat ADD COLUMN IsFirst int DEFAULT 0");
            }
            catch(Exception ex)
            {
                // Failures, such as a column that already exists, are logged rather than thrown,
                // so this call can run on every start.
                LogHelper.WriteLog("二人会话表添加MsgId出现错误",ex);
            }
        }
        public void UpdateModelsKey(IEnumerable<string> updateKeyList,string key)
        {
            ArrayList result = new ArrayList();
            foreach (var updatekey in updateKeyList)
            {
                // Moves every row that carries an old key to the new key, with all the updates in
                // one transaction.
                result.Add(string.Format("update groupchat set Key='{0}' where Key='{1}'", EscapeLiteral(key),EscapeLiteral(updatekey)));
            }
            SQLiteHelper.ExecuteSqlTran(result);
        }

        public List<IChatMessageModel> GetAndLocalModels(string targetId, params string[] msgIds)
        {
            // Local rows (IsServer=0) of the target whose ServerMsgId is one of the given ids.
            DataTable dt = SQLiteHelper.GetDataTable($@"select * from groupchat where IsServer=0 and ToUserNo='{EscapeLiteral(targetId)}' and ServerMsgId in ({string.Join(",", msgIds.Select(msgId => $"'{EscapeLiteral(msgId)}'"))})");
            return OrgDataSetToList<IChatMessageModel>(dt);
        }

        public List<IChatMessageModel> GetAndLocalModels(IEnumerable<string> serviceMsgIds)
        {
            DataTable dt = SQLiteHelper.GetDataTable($@"select * from groupchat where IsServer=0  and ServerMsgId in ({string.Join(",", serviceMsgIds.Select(msgId => $"'{EscapeLiteral(msgId)}'"))})");
            return OrgDataSetToList<IChatMessageModel>(dt);
        }

        public List<IChatMessageModel> GetLocalFirstModels(string targetId)
        {
            // An empty ServerMsgId is what the insert stores when the model has none; rows that
            // existed when the column was added hold '0' instead and do not match.
            DataTable dt = SQLiteHelper.GetDataTable($@"select * from groupchat where IsServer=0 and ToUserNo='{EscapeLiteral(targetId)}' and ServerMsgId=''");
            return OrgDataSetToList<IChatMessageModel>(dt);
        }

        public void SetModelFirst(IChatMessageModel model)
        {
            // Flags every row with this MsgId as first.
            SQLiteHelper.ExecuteNonQuery($@"update groupchat set IsFirst=1 where MsgId='{EscapeLiteral(model.MsgId)}'");
        }

        public List<IChatMessageModel> GetList(string targetId, string time, int count)
        {
            StringBuilder sql = new StringBuilder();
            sql.Append("select * from groupchat where IsServer=1");
            sql.Append($" and ToUserNo='{EscapeLiteral(targetId)}'");
            // With no time given, the bound is set to the widest value in the direction being
            // read: DateTime.MaxValue when reading back, MinValue when reading forward.
            if (string.IsNullOrEmpty(time))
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
            // The sign of count picks the direction. For example, 20 returns up to 20 server rows
            // at or before time, newest first, and -20 returns up to 20 at or after it, oldest
            // first; 0 takes the forward branch with limit 0 and returns nothing.
            if (count > 0)
            {
                sql.Append($" and Mtime<='{EscapeLiteral(time)}' ORDER BY Mtime DESC limit {count}");
            }
            else
            {
                sql.Append($" and Mtime>='{EscapeLiteral(time)}' ORDER BY Mtime ASC limit {Math.Abs(count)}");
            }

            DataTable dt = SQLiteHelper.GetDataTable(sql.ToString());
            return OrgDataSetToList<IChatMessageModel>(dt);
        }

        public List<IChatMessageModel> GetList(IEnumerable<string> chatMsgIds)
        {
            DataTable dt = SQLiteHelper.GetDataTable($@"
select * from groupchat where MsgId in ({string.Join(",", chatMsgIds.Select(id => $"'{EscapeLiteral(id)}'"))})");
            return OrgDataSetToList<IChatMessageModel>(dt);
        }

        public List<IChatMessageModel> GetOnlyFirstModels()
        {
            // Skips rows that have no MsgId ('0') and returns one row per group, with SQLite
            // choosing which row represents each group.
            DataTable dt = SQLiteHelper.GetDataTable($@"
select 
*
 from groupchat
WHERE MsgId!='0'
GROUP BY ToUserNo");
            return OrgDataSetToList<IChatMessageModel>(dt);
        }
    }
}
