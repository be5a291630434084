/*
 * Stores and reads broadcast notice messages in the noticeMessage table, building each statement
 * as SQL text and running it through SQLiteHelper. Writes go through GetInsertStr, which
 * HTML-decodes the message, escapes quotes and records whether the message was revoked in the
 * Readed column. Each query that returns messages maps rows through the generic OrgDataSetToList
 * into noticeMessageModel objects, which also needs the five columns that InsertMsgIdColumn adds.
 * Time filters compare Mtime as text in yyyy-MM-dd HH:mm:ss form. Batches, such as inserting a
 * list or renaming keys, are passed together to ExecuteSqlTran.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using System.Threading;
using System.Web;
using WelriLix.Common;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Sqlite;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    public class noticeMessageDAL
    {
        private string TABLENAME = "noticeMessage";

        public noticeMessageDAL()
        { }

        /// <summary>
        /// Doubles single quotes so a value can sit inside a '...' SQL literal; null stays null and
        /// is formatted as empty text.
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

        public int GetMaxCount(DateTime? startDate, DateTime? endDate, string userNo)
        {
            StringBuilder builder = new StringBuilder();
            // Counts the messages sent by userNo, with optional inclusive time bounds added below.
            builder.AppendFormat("SELECT COUNT(id) FROM {0} WHERE FromUserNo='{1}'", TABLENAME, Escape(userNo));
            if (startDate != null)
            {
                // strftime turns the stored Mtime into the same zero-padded yyyy-MM-dd HH:mm:ss
                // layout as the bound, so comparing the two strings gives chronological order.
                builder.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (endDate != null)
            {
                builder.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", endDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            DataTable dt = SQLiteHelper.GetDataTable(builder.ToString());
            if (dt == null || object.Equals(dt, DBNull.Value))
            {
                return 0;
            }
            // COUNT always returns exactly one row, and its first cell holds the total.
            return int.Parse(dt.Rows[0][0].ToString());
        }

        public void UpdateDbVersion(int version)
        {
            if (version == 1)
            {
                string sql1 = "alter table noticeMessage rename to noticeMessageTemp";
                string sql2 = @"CREATE TABLE noticeMessage ( 
                                        id          INTEGER       NOT NULL
                                                                  PRIMARY KEY AUTOINCREMENT,
                                        MessageType CHAR( 50 ),
                                        FromUserNo  CHAR( 50 )    NOT NULL,
                                        ToUserNo    TEXT  NOT NULL,
                                        Mtime       DATETIME,
                                        Subject     CHAR( 100 ),
                                        Message     TEXT,
                                        Readed      INTEGER 
                                    )";
                // SELECT * with no column list needs the old table to have exactly these eight
                // columns. That holds only before InsertMsgIdColumn adds its five columns; after
                // that the copy fails.
                string sql3 = "INSERT INTO noticeMessage SELECT * FROM noticeMessageTemp";
                string sql4 = "drop table noticeMessageTemp";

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
        /// 更新已读状态

        /// </summary>
        public void UpdateReaded(int id)
        {
            // Setting Readed to 1 removes the message from GetUnReadedMessage, which selects
            // Readed=0 only.
            SQLiteHelper.ExecuteNonQuery(string.Format("update {0} set Readed=1 where id={1}", TABLENAME, id));
        }

        /// <summary>
        /// 获取用户对象集合

        /// </summary>
        public List<string> GetNoticeUserLst()
        {
            // Maps through the non-generic OrgDataSetToList, so an empty table gives null here,
            // not an empty list.
            DataTable dtg = SQLiteHelper.GetDataTable(string.Format("select distinct  FromUserNo from noticeMessage"));
            return OrgDataSetToList(dtg);
        }
        /// <summary>
        /// 获取最后一条对象

        /// </summary>
        public IChatMessageModel GetLastModel(string userNo)
        {
            // The highest id stands for the latest insert for this user. The method returns null
            // when the user has no rows.
            DataTable dtg = SQLiteHelper.GetDataTable(string.Format("select * from noticeMessage where FromUserNo='{0}' order by id desc limit 1", Escape(userNo)));
            var lst = OrgDataSetToList<IChatMessageModel>(dtg);
            if (lst == null || lst.Count == 0)
                return null;
            return lst[0];
        }

        /// <summary>
        /// 增加一条数据

        /// </summary>
        public int Insert(IChatMessageModel model)
        {
            // GetInsertStr already ends with a last_insert_rowid query. A null helper result gives
            // -1; otherwise the value is written to model.id and returned.
            object obj = SQLiteHelper.ExecuteNonQuery(GetInsertStr(model));
            if (obj == null)
            {
                return -1;
            }
            else
            {
                model.id = Convert.ToInt32(obj);
                return model.id;
            }
        }

        /// <summary>
        /// 群发消息处理
        /// </summary>

        public bool Insert(List<IChatMessageModel> modelList)
        {
            bool flag = false;
            ArrayList arrayList = new ArrayList();
            // Before inserting, removes earlier copies: rows whose MsgId is still the default '0'
            // and whose Mtime equals one of the incoming times, then rows whose MsgId matches any
            // incoming one. Re-sending a batch therefore replaces the stored rows instead of
            // adding duplicates.
            var delMsgSql = string.Format("delete from noticeMessage where MsgId='0' and Mtime in ({0})", string.Join(",", modelList.Select(model => string.Format("'{0}'", Escape(model.Mtime)))));
            arrayList.Add(delMsgSql);

            delMsgSql = string.Format("delete from noticeMessage where MsgId in ({0})", string.Join(",", modelList.Select(model => string.Format("'{0}'", Escape(model.MsgId)))));
            arrayList.Add(delMsgSql);

            foreach (IChatMessageModel model in modelList)
            {
                arrayList.Add(GetInsertStr(model));
            }
            // The two deletes and all the inserts go to ExecuteSqlTran in one list. Any exception
            // is caught and reported as false.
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



        private string GetInsertStr(IChatMessageModel model)
        {
            // The time is passed through CorrectDateTime for storage.
            string mtime = DateTimeUtil.CorrectDateTime(model.Mtime);

            // The message is decoded before its quotes are doubled, so quotes produced by decoding
            // are escaped too.
            var decodeStr = HttpUtility.HtmlDecode(model.Message);
            decodeStr = decodeStr.Replace("'", "''");

            // Readed holds 2 for a revoked message and 0 otherwise, so revoked messages never
            // match the Readed=0 unread query. IsServer and IsFirst are written as unquoted 1 or
            // 0, and a null ServerMsgId is stored as empty text.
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
", Escape(model.FromUserNo), Escape(model.ToUserNo), ChatMesTypeConvert.ToString(model.MessageType), decodeStr, mtime, model.IsRevoke ? "2" : "0", Escape(model.MsgId), model.IsServer ? 1 : 0, Escape(model.ServerMsgId ?? string.Empty), Escape(model.Key), model.IsFirst ? 1 : 0, Escape(model.Subject));
        }

        /// <summary>

        /// 删除一条数据

        /// </summary>
        public bool Delete(DateTime? startDate, DateTime? endDate, string userNo)
        {
            StringBuilder strSql = new StringBuilder();
            // Deletes the messages sent by userNo; the same optional inclusive strftime bounds as
            // GetMaxCount narrow the delete to a time range.
            strSql.AppendFormat("DELETE FROM {0} WHERE FromUserNo='{1}'", TABLENAME, Escape(userNo));
            if (startDate != null)
            {
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (endDate != null)
            {
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", endDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }

            if ((object)SQLiteHelper.ExecuteNonQuery(strSql.ToString()) == null)
                return false;
            else
                return true;

        }
        /// <summary>
        /// 获得数据列表

        /// </summary>
        public List<IChatMessageModel> GetModel(userHistoryModel model)
        {
            StringBuilder strSql = new StringBuilder();
            // WHERE 1=1 lets each optional filter below begin with " and " whether or not an
            // earlier filter was added.
            strSql.AppendFormat("SELECT * from {0} WHERE 1=1", TABLENAME);
            if (!string.IsNullOrWhiteSpace(model.UserNo))
            {
                strSql.AppendFormat(" and FromUserNo='{0}'", Escape(model.UserNo));
            }
            if (!string.IsNullOrEmpty(model.StartDate))
            {
                // The date strings are parsed with Convert.ToDateTime under the thread's current
                // culture and then reformatted, so the comparison text always uses the padded
                // layout.
                DateTime beginTime = Convert.ToDateTime(model.StartDate.Trim());
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)>='{0}'", beginTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            if (!string.IsNullOrEmpty(model.EndDate))
            {
                DateTime endTime = Convert.ToDateTime(model.EndDate.Trim());
                strSql.AppendFormat(" AND strftime('%Y-%m-%d %H:%M:%S',Mtime)<='{0}'", endTime.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            strSql.Append(" order by Mtime asc");
            // Paging applies only when both values are non-zero. For example, PageIndex 3 and
            // PageSize 20 give limit 20 offset 40, that is, rows 41 to 60 in Mtime order.
            if (model.PageIndex != 0 && model.PageSize != 0)
            {
                long tNum = (model.PageIndex - 1) * model.PageSize;
                strSql.Append("  limit " + model.PageSize + " offset " + tNum);
            }
            DataTable dt = SQLiteHelper.GetDataTable(strSql.ToString());
            return OrgDataSetToList<noticeMessageModel>(dt);

        }
        /// <summary>
        /// 获取未读消息

        /// </summary>
        public List<IChatMessageModel> GetUnReadedMessage()
        {
            DataTable dt = SQLiteHelper.GetDataTable(string.Format("SELECT *  from {0} WHERE  Readed=0", TABLENAME).ToString());
            return OrgDataSetToList<IChatMessageModel>(dt);
        }



        /// <summary>
        /// 把数据集转化为映射实体

        /// </summary>
        public List<string> OrgDataSetToList(DataTable dataTable)
        {
            // Skips rows whose FromUserNo is empty. A null or empty table gives null.
            if (dataTable == null || dataTable.Rows.Count <= 0)
                return null;

            List<string> lst = new List<string>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                if (dataTable.Rows[i]["FromUserNo"].ToString() != "")
                {
                    lst.Add(dataTable.Rows[i]["FromUserNo"].ToString());
                }
            }
            return lst;
        }

        /// <summary>
        /// 把数据集转化为映射实体

        /// </summary>
        public List<IChatMessageModel> OrgDataSetToList<T>(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count <= 0)
                return new List<IChatMessageModel>();

            // Replaces the culture of the calling thread with zh-CN and these date patterns. The
            // change stays on the thread after the method returns, so later culture-based parsing,
            // such as Convert.ToDateTime in GetModel, uses it.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN", true);
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.ShortDatePattern = "yyyy-MM-dd";
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.FullDateTimePattern = "yyyy-MM-dd HH:mm:ss";
            Thread.CurrentThread.CurrentCulture.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            List<IChatMessageModel> lst = new List<IChatMessageModel>();
            for (int i = 0; i < dataTable.Rows.Count; i++)
            {
                // Every row becomes a noticeMessageModel. When a column's text is empty, the
                // matching property keeps its default.
                var model = new noticeMessageModel();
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
                if (dataTable.Rows[i]["Subject"].ToString() != "")
                {
                    model.Subject = dataTable.Rows[i]["Subject"].ToString();
                }
                if (dataTable.Rows[i]["Mtime"].ToString() != "")
                {
                    // Unlike the history table mapping, the text kept here includes milliseconds.
                    model.Mtime = Convert.ToDateTime(dataTable.Rows[i]["Mtime"]).ToString("yyyy-MM-dd HH:mm:ss.fff");
                }
                // DataRow throws ArgumentException for a column the table lacks, so these five
                // reads need the columns added by InsertMsgIdColumn. IsServer and IsFirst are true
                // only when the stored text is exactly 1.
                model.MsgId = dataTable.Rows[i]["MsgId"].ToString();
                model.IsServer = dataTable.Rows[i]["IsServer"].ToString() == "1";
                model.ServerMsgId = dataTable.Rows[i]["ServerMsgId"].ToString();
                model.Key = dataTable.Rows[i]["Key"].ToString();
                model.IsFirst = dataTable.Rows[i]["IsFirst"].ToString() == "1";
                lst.Add(model);
            }
            return lst;
        }


        #region MyRegion

        /// <summary>
        /// 添加MsgId列

        /// </summary>
        public void InsertMsgIdColumn()
        {
            try
            {
                // All five ALTER statements go in one call. When a column already exists, SQLite
                // raises a duplicate-column error, which is caught and logged, so calling this
                // more than once does not throw.
                SQLiteHelper.ExecuteNonQuery(@"
ALTER TABLE noticeMessage ADD COLUMN MsgId varchar(50) DEFAULT '0';
ALTER TABLE noticeMessage ADD COLUMN IsServer int DEFAULT 0;
ALTER TABLE noticeMessage ADD COLUMN ServerMsgId varchar(50) DEFAULT '0';
ALTER TABLE noticeMessage ADD COLUMN Key varchar(50) DEFAULT '';
ALTER TABLE noticeMessage ADD COLUMN IsFirst int DEFAULT 0");
            }
            catch (Exception e)
            {
                LogHelper.WriteLog("广播表添加MsgId出现错误", e);
            }
        }

        public List<IChatMessageModel> GetList(IEnumerable<string> chatMsgIds)
        {
            // Each id is escaped and quoted, then joined with commas into the IN list.
            DataTable dt = SQLiteHelper.GetDataTable(string.Format(@"
select * from noticeMessage where MsgId in ({0})", string.Join(",", chatMsgIds.Select(id => string.Format("'{0}'", Escape(id))))));
            return OrgDataSetToList<IChatMessageModel>(dt);
        }

        public List<IChatMessageModel> GetList(string time, int count)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("select * from noticeMessage where IsServer=1");
            // With no time given, the bound becomes the largest or smallest DateTime formatted
            // with DateFormat2, so the filter lets every row through.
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
            // A positive count pages backwards: messages at or before time, newest first, at most
            // count of them. Any other count pages forwards from time, oldest first, at most the
            // absolute value of count; for example, -10 gives Mtime>=time ASC limit 10, and 0
            // gives limit 0. Mtime is compared as raw text here, so time must be in the same
            // layout as the stored values.
            if (count > 0)
            {
                builder.AppendFormat(" and Mtime<='{0}' ORDER BY Mtime DESC limit {1}", Escape(time), count);
            }
            else
            {
                builder.AppendFormat(" and Mtime>='{0}' ORDER BY Mtime ASC limit {1}", Escape(time), Math.Abs(count));
            }
            DataTable dt = SQLiteHelper.GetDataTable(builder.ToString());
            return OrgDataSetToList<IChatMessageModel>(dt);
        }

        /// <summary>
        /// 设置首位

        /// </summary>

        public void SetModelFirst(IChatMessageModel model)
        {
            // Marks every row that shares this MsgId, not just one row.
            SQLiteHelper.ExecuteNonQuery(string.Format("update noticeMessage set IsFirst=1 where MsgId='{0}'", Escape(model.MsgId)));
        }

        public void UpdateModelsKey(IEnumerable<string> updateKeyList, string key)
        {
            ArrayList arrayList = new ArrayList();
            // Each old key becomes one statement that renames it to the new key. All of them go to
            // ExecuteSqlTran in one call, and an exception reaches the caller because nothing here
            // catches it.
            foreach (string item in updateKeyList)
            {
                string sqlKey = string.Format("update noticeMessage set Key='{0}' where Key='{1}'", Escape(key), Escape(item));
                arrayList.Add(sqlKey);
            }
            SQLiteHelper.ExecuteSqlTran(arrayList);
        }

        #endregion
    }
}
