/*
 * Keeps a read flag for each voice message in a SQLite table keyed by a unique VoiceId.
 * CreateTable has to run before the lookup and update methods. Read errors are swallowed and
 * treated as unread, while update errors reach the caller.
 */
using System;
namespace WelriLix.DataAccess.Sqlite
{
    public class ChatVoiceDal
    {
        /// <summary>
        /// Shared by all calls. Only the first read failure is logged, because nothing here resets
        /// it.
        /// </summary>
        static int errorCount=0;
        //数据库创建表的时候调用
        public static void CreateTable()
        {
            try
            {
                // The unique index on VoiceId is what lets the later "replace into" overwrite a
                // row instead of adding a duplicate.
                WelriLix.SQLite.SQLiteHelper.ExecuteNonQuery(@"
create table chatVoice(
Id integer primary key autoincrement,
VoiceId varchar(50) not null,
Readed boolean
);
create UNIQUE index idx_chatVoice_voiceId on chatVoice(VoiceId);
");

            }
            catch (Exception e)
            {
                WelriLix.Common.LogHelper.WriteLog("创建语音表出错",e);
            }

        }

        /// <summary>
        /// 获取音频消息已读状态
        /// </summary>
        public static bool GetVoiceReaded(string voiceId)
        {
            if (string.IsNullOrEmpty(voiceId))
            {
                return false;
            }
            try
            {
                // Doubling quotes keeps the id inside the SQL literal, so a'b becomes a''b.
                var dt = WelriLix.SQLite.SQLiteHelper.GetDataTable(string.Format("select * from chatVoice where VoiceId='{0}'", voiceId.Replace("'", "''")));
                if (dt == null || dt.Rows.Count == 0)
                {
                    return false;
                }
                return Convert.ToBoolean(dt.Rows[0]["Readed"]);
            }
            catch (Exception e)
            {
                if (errorCount == 0)
                {
                    errorCount++;
                    WelriLix.Common.LogHelper.WriteLog(typeof(ChatVoiceDal), "获取音频已读状态失败:" +e);
                }

                return false;
            }

        }

        /// <summary>
        /// 更新音频消息已读状态
        /// </summary>
        public static void UpdateVoiceStatus(string voiceId, bool readedStatus)
        {
            if (string.IsNullOrEmpty(voiceId))
            {
                return;
            }
            // "Replace into" removes the conflicting row and inserts a new one, so Id changes. The
            // flag is stored as 1 for true and 0 for false.
            WelriLix.SQLite.SQLiteHelper.ExecuteNonQuery(string.Format("replace into chatVoice(VoiceId,Readed) values('{0}',{1})", voiceId.Replace("'", "''"), readedStatus ? 1 : 0));
        }
    }
}
