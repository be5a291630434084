/*
 * Wraps stored message records for either one-to-one chats or group chats, chosen once by the key
 * passed to the constructor. The key WhisperMessageRecord creates the chat data-access object and
 * any other key the group one. Each query method branches on the same key to reach whichever
 * object was created. List queries turn a null result into an empty list, and ConvertDate formats
 * a stored time for display.
 */
using System;
using System.Collections.Generic;
using WelriLix.PlainObject.Sqlite;
using WelriLix.DataAccess.Sqlite;
using WelriLix.PlainObject;

namespace WelriLix.proxys
{
    public class MessageRecordProxy : ProxyBase
    {
        /// <summary>
        /// 获取记录Key
        /// </summary>
        public const string WhisperMessageRecord = "WhisperMessageRecord";
        /// <summary>
        /// 获取记录Key
        /// </summary>
       public const string GroupMessageRecord = "GroupMessageRecord";
        /// <summary>
        /// 表类型s
        /// </summary>
        private chatMessageDAL chatMsgDal;
       private groupMessageDAL groupDAL;
        
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="name">名称</param>
        public MessageRecordProxy(string name) : base(null) 
        {
            // _key both names the proxy and selects the backing store; only one of the two DAL
            // fields is assigned, and the other stays null.
            _key = name;
            if (name == WhisperMessageRecord)
            {
                chatMsgDal = new WelriLix.DataAccess.Sqlite.chatMessageDAL();
            }
            else
            {
                groupDAL = new groupMessageDAL();
            }
        }

        protected override void Init()
        {
            
        }

        /// <summary>
        /// 获取单聊记录
        /// </summary>
        public List<IChatMessageModel> GetChatUsers()
        {
            // Only the chat store can list chat users; for a group key this returns null rather
            // than an empty list.
            if (_key == WhisperMessageRecord)
                return chatMsgDal.GetChatUsers();
            return null;
        }

        /// <summary>
        /// 条数
        /// </summary>
        public int GetCount(string userNo)
        {
           return GetCount(userNo, null, null);
        }
        /// <summary>
        /// 条数
        /// </summary>
        public int GetCount(string userNo, DateTime? startTime, DateTime? endTime)
        {
            // The single-argument overload reaches here with null start and end times, which go
            // straight to the store.
            if (_key == WhisperMessageRecord)
                return chatMsgDal.GetChatCount(userNo, startTime, endTime);
            return groupDAL.GetGroupCount(userNo, startTime, endTime);
        }
        /// <summary>
        /// 列表
        /// </summary>
        public List<IChatMessageModel> GetList(userHistoryModel model)
        {
            List<IChatMessageModel> lst;
            if (_key == WhisperMessageRecord)
                lst = chatMsgDal.getList(model);
            else
                lst = groupDAL.GetList(model);
            // Null from either store becomes an empty list.
            return lst == null ? new List<IChatMessageModel>() : lst;
        }

        /// <summary>
        /// 列表
        /// </summary>
        public List<IChatMessageModel> GetList(string userNo, int count)
        {
            List<IChatMessageModel> lst;
            if (_key == WhisperMessageRecord)
                lst = chatMsgDal.GetList(userNo, count);
            else
                lst = groupDAL.GetList(userNo, count);
            return lst == null ? new List<IChatMessageModel>() : lst;
        }

        /// <summary>
        /// 删除user记录
        /// </summary>
        public bool Delete(string userNo)
        {
           return Delete(userNo, null, null);
        }
        /// <summary>
        /// 删除user记录
        /// </summary>
        public bool Delete(string userNo, DateTime? startDate, DateTime? endDate)
        {
            // WhisperMessageRecord is already a string, so ToString gives the same value the other
            // methods compare against.
            if (_key == WhisperMessageRecord.ToString())
                return chatMsgDal.Delete(userNo, startDate, endDate);
            return groupDAL.Delete(userNo, startDate, endDate);
        }

        /// <summary>
        /// 转换时间
        /// </summary>
        public static string ConvertDate(string time)
        {
            // An empty or null time falls back to the current time, which then prints as today's
            // hours and minutes.
            if (String.IsNullOrEmpty(time))
                time = DateTime.Now.ToString();
            // Parsing uses the current culture and throws FormatException on text it cannot read.
            DateTime dt = DateTime.Parse(time);
            // Compares calendar days as yyyyMMdd strings: a time from today shows as HH:mm, and
            // any other day, past or future, shows as MM-dd without the year.
            if (dt.ToString("yyyyMMdd").Equals(DateTime.Now.ToString("yyyyMMdd")))
                return dt.ToString("HH:mm");
            else
                return dt.ToString("MM-dd");
        }
    }
}
