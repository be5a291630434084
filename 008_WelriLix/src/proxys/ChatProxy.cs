/*
 * Wraps the chat message data-access object: Init loads every stored message into _AllMegList,
 * while the query, count and delete methods pass straight through to chatMessageDAL on each call.
 * WriteChatHistoryArgs carries the fields for one history write, and ConvertDate shortens a
 * timestamp for list display.
 */
using System;
using System.Collections.Generic;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.DataAccess.Sqlite;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Sqlite;

///@desc
//保存聊天记录数据

namespace WelriLix.proxys
{
    public class WriteChatHistoryArgs
    {
        public WriteChatHistoryArgs()
        {
            // NotReadCount starts at zero until the caller sets it.
            NotReadCount = 0;
        }
        public IChatMessageModel Model { get; set; }
        public string message { get; set; }
        public ChatMesType megType { get; set; }
        public string targetId { get; set; }
        public string from { get; set; }
        public bool isgroup { get; set; }
        public string time { get; set; }
        public int NotReadCount { get; set; }
    }

    public class ChatProxy : ProxyBase, IChatProxy
    {
        #region IChatProxy 成员


        private chatMessageDAL _chatMessageDal = new chatMessageDAL();
        public ChatProxy(): base(null)
        {
        }

        /// <summary>
        /// 所有聊天记录的数据存储最终目的对象。
        /// </summary>
        public List<IChatMessageModel> _AllMegList = new List<IChatMessageModel>();

        protected override void Init()
        {
            // Replaces the initially empty list with everything the DAL returns; the query methods
            // below do not read this list.
            this._AllMegList = _chatMessageDal.getAllList();
        }

        /// <summary>
        /// 此处的获得记录，是为了前端展示所获得的数据。
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public List<IChatMessageModel> GetList(userHistoryModel model)
        {
            // Queries the database on every call rather than filtering _AllMegList.
            return this._chatMessageDal.getList(model);
        }

        public bool Delete(string userNo, DateTime? startDate, DateTime? endDate)
        {
            return this._chatMessageDal.Delete(userNo, startDate, endDate);
        }

        public List<IChatMessageModel> GetChatUsers()
        {
            return this._chatMessageDal.GetChatUsers();
        }

        public int GetChatCount(string userNo)
        {
            return this._chatMessageDal.GetChatCount(userNo);
        }

        public int GetChatCount(string userNo, DateTime? startTime, DateTime? endTime)
        {
            return this._chatMessageDal.GetChatCount(userNo, startTime, endTime);
        }



        public string ConvertDate(string time)
        {
            // A missing time falls back to now, which always formats as hour and minute.
            if (string.IsNullOrEmpty(time))
            {
                time = DateTime.Now.ToString();
            }
            DateTime inputTime = DateTime.Parse(time);
            // The yyyyMMdd comparison includes the year, so only the same calendar day gives
            // "HH:mm", e.g. 14:05; any other day, even one exactly a year ago, gives "MM-dd". An
            // unparseable string throws from DateTime.Parse.
            if (inputTime.ToString("yyyyMMdd").Equals(DateTime.Now.ToString("yyyyMMdd")))
            {
                return inputTime.ToString("HH:mm");
            }
            else
            {
                return inputTime.ToString("MM-dd");
            }
        }
        #endregion
    }
}
