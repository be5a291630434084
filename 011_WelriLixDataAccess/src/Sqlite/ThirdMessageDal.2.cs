/*
 * Stores third-party messages in the SQLite table thirdMessage and reads back the unread ones,
 * through static methods that build SQL text for SQLiteHelper. CreateTable creates the table and
 * its two indexes and must run before the other methods. Insert writes each message with Readed
 * set to 0, and marking messages as read deletes their rows rather than setting the flag.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelriLix.Common.Receive.msginfo;
using WelriLix.PlainObject.Enum;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{
    public class ThirdMessageDal
    {
        /// <summary>
        /// 插入一条ThirdMessage表中的记录
        /// </summary>
        /// <param name="data"></param>
        public static void Insert(ThirdMessageData data)
        {
            SQLiteHelper.ExecuteNonQuery(GetInsertStr(data));
        }

        /// <summary>
        /// 将第三方消息标记为已读（从表中删除）
        /// </summary>
        /// <param name="thirdMessageType"></param>
        /// <param name="msgIds"></param>
        public static void UpdateMsgIsRead(ThirdMessageType thirdMessageType, params string[] msgIds)
        {
            // An empty msgIds array returns here. A null passed explicitly in place of the params
            // array would throw at Any.
            if (!msgIds.Any())
                return;

            // Ids a and b'c become 'a','b''c' for the in list, and rows are matched on MsgId
            // alone.
            var ids = string.Join(",", msgIds.Select(id => string.Format("'{0}'", EscapeSql(id))));

            SQLiteHelper.ExecuteNonQuery(
                string.Format("delete from thirdMessage where MsgId in ({0})", ids));
        }

        /// <summary>
        /// 获取所有未读的第三方消息列表
        /// </summary>
        /// <returns></returns>
        public static List<ThirdMessageData> GetAllUnReadList()
        {
            // Only rows with Readed=0 are read, and only Subject, Content and Mtime are selected,
            // so the other fields of each ThirdMessageData keep their defaults. ToList runs the
            // lazy iterator at once.
            return
            DataSetToList(SQLiteHelper.GetDataTable(
                $@"
select
    Subject,       
    Content,       
    Mtime  
from thirdMessage
where Readed=0      
")).ToList();

        }

        #region Helpers

        private static IEnumerable<ThirdMessageData> DataSetToList(DataTable dt)
        {
            if (dt == null || dt.Rows.Count == 0)
            {
                yield break;
            }
             
            foreach (DataRow m in dt.Rows)
            {
                var thirdMessage = new ThirdMessageData { };
                thirdMessage.Subject = m["Subject"].ToString();
                thirdMessage.SourceMessage = m["Content"].ToString();
                thirdMessage.Mtime = m["Mtime"].ToString();
                yield return thirdMessage;
            }
        }
         
        /// <summary>
        /// MessageType and SourceTerminal are stored as integer enum values, and Readed is always
        /// 0. Subject and SourceMessage call Replace directly, so both must be non-null.
        /// </summary>
        private static string GetInsertStr(ThirdMessageData data)
        {
            return $@"
insert into
thirdMessage
(                
    MsgId,          
    MessageType,    
    SourceTerminal, 
    Subject,        
    Content,       
    Mtime,          
    Readed       
)
values
(
'{EscapeSql(data.MsgId)}',
{(int)data.MessageType},
{(int)data.SourceTerminal},
'{data.Subject.Replace("'", "''")}',
'{data.SourceMessage.Replace("'", "''")}',
'{EscapeSql(data.Mtime)}',
{0}
)
";
        }

        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// The CREATE statements have no IF NOT EXISTS, so the SQL fails if the table or either
        /// index already exists.
        /// </summary>
        public static void CreateTable()
        {
            // 创建 thirdMessage 表
            SQLiteHelper.ExecuteNonQuery(
  @"
CREATE TABLE thirdMessage ( 
    Id             INTEGER          PRIMARY KEY AUTOINCREMENT,
    MsgId          VARCHAR( 50 )    NOT NULL,
    MessageType    INT,
    SourceTerminal INT,
    Subject        VARCHAR( 255 ),
    Content        VARCHAR( 2000 ),
    Mtime          VARCHAR( 50 ),
    Readed         BOOLEAN,
    ReserveOne     VARCHAR( 255 ),
    ReserveTwo     VARCHAR( 255 ),
    ReserveThree   VARCHAR( 255 )
);
");
            SQLiteHelper.ExecuteNonQuery(
@"
CREATE INDEX idx_thirdMessage_msgid ON thirdMessage ( 
    MsgId,
    MessageType 
);
");
            SQLiteHelper.ExecuteNonQuery(
@"
CREATE INDEX idx_thirdMessage_time ON thirdMessage ( 
    Mtime,
    Readed 
);
");
        }
        #endregion
    }
}
