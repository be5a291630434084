/*
 * Stores messages in the thirdMessage SQLite table through static methods that pass hand-built SQL
 * to SQLiteHelper, doubling single quotes in string values. CreateTable has to run once before the
 * other methods, which assume the table exists. Insert always writes Readed as 0, GetAllUnReadList
 * reads back rows still at Readed=0 through the lazy DataSetToList mapper, and UpdateMsgIsRead
 * removes rows by MsgId.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using WelriLix.Common.Receive;
using WelriLix.Common.Receive.msginfo;
using WelriLix.PlainObject.Enum;
using WelriLix.SQLite;

namespace WelriLix.DataAccess.Sqlite
{ 
    public class ThirdMessageDal
    {
        public static void Insert(ThirdMessageData data)
        {
            SQLiteHelper.ExecuteNonQuery(ThirdMessageDal.GetInsertStr(data));
        }

        public static void UpdateMsgIsRead(ThirdMessageType thirdMessageType, params string[] msgIds)
        {
            // An empty id list returns without running SQL. msgIds itself must not be null,
            // because Any throws on null.
            if (!msgIds.Any())
                return;
            // Each id is quoted with its quotes doubled and then joined by commas; for example, a
            // and b'c give 'a','b''c'. A null id becomes ''.
            string condition = string.Join(",", msgIds.Select(
                id => { return string.Format("'{0}'", id == null ? null : id.Replace("'", "''")); }));
            // Matching rows are deleted rather than flagged, so they drop out of every later read.
            SQLiteHelper.ExecuteNonQuery(string.Format("delete from thirdMessage where MsgId in ({0})", condition));
        }

        public static List<ThirdMessageData> GetAllUnReadList()
        {
            // ToList runs the lazy mapper at once. Only Subject, Content and Mtime are selected,
            // so the other fields keep their defaults.
            return ThirdMessageDal.DataSetToList(
                SQLiteHelper.GetDataTable(string.Format(@"
select
    Subject,       
    Content,       
    Mtime  
from thirdMessage
where Readed=0      
"))).ToList();
        }

        private static IEnumerable<ThirdMessageData> DataSetToList(DataTable dt)
        {
            // A null or empty table yields an empty sequence, so the caller gets an empty list and
            // not null.
            if (null == dt || dt.Rows.Count == 0)
            {
                yield break;
            }
            foreach (DataRow row in dt.Rows)
            {
                var info = new ThirdMessageData();
                info.Subject = row["Subject"].ToString();
                info.SourceMessage = row["Content"].ToString();
                info.Mtime = row["Mtime"].ToString();
                yield return info;
            }
        }

        private static string GetInsertStr(ThirdMessageData data)
        {
            // Placeholders 0, 3, 4 and 5 are quoted text, 1 and 2 are enum values cast to int, and
            // 6 is Readed, always 0. Subject and SourceMessage are not null-checked, so a null
            // value there throws.
            return string.Format(@"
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
'{0}',
{1},
{2},
'{3}',
'{4}',
'{5}',
{6}
)
", data.MsgId == null ? null : data.MsgId.Replace("'","''"), (int)data.MessageType, (int)data.SourceTerminal, data.Subject.Replace("'","''"), data.SourceMessage.Replace("'","''"), 
 data.Mtime == null ? null : data.Mtime.Replace("'","''"), 0);
        }

        public static void CreateTable()
        {
            // A plain CREATE TABLE or CREATE INDEX fails if the object already exists, so this
            // only succeeds on a database without thirdMessage.
            SQLiteHelper.ExecuteNonQuery(@"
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

            SQLiteHelper.ExecuteNonQuery(@"
CREATE INDEX idx_thirdMessage_msgid ON thirdMessage ( 
    MsgId,
    MessageType 
);
");

            SQLiteHelper.ExecuteNonQuery(@"
CREATE INDEX idx_thirdMessage_time ON thirdMessage ( 
    Mtime,
    Readed 
);
");
        }
    }
}
