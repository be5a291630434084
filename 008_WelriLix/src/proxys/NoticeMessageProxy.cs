/*
 * Gives access to stored notices grouped by sender through noticeMessageDAL. Per-sender counts,
 * queries and deletes go straight to the data layer. The parameterless count and delete first
 * fetch the list of senders, then repeat the per-sender call for each one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.PlainObject.Sqlite;
using WelriLix.DataAccess.Sqlite;

namespace WelriLix.proxys
{
    /// <summary>
    /// 通知
    /// </summary>
    public class NoticeMessageProxy : ProxyBase
    {
        /// <summary>
        /// 数据层
        /// </summary>
        private noticeMessageDAL dal;
        /// <summary>
        /// 构造方法
        /// </summary>
        public NoticeMessageProxy() : base(null) 
        {
            this.dal = new noticeMessageDAL();
        }

        protected override void Init()
        {
           
        }

        /// <summary>
        /// 获取具体的个消息
        /// </summary>
        /// <param name="startDate">开始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="userNo">发送者</param>
        /// <returns>消息数</returns>
        public int GetMaxCount(DateTime? startDate, DateTime? endDate, string userNo)
        {
            return this.dal.GetMaxCount(startDate, endDate,userNo);
        }

        /// <summary>
        /// 收到的所有通知的条数（各发送者的通知数之和）
        /// </summary>
        public int GetMaxCount()
        {
            // Issues one count query per sender; with no senders the sum is 0.
            return GetNoticeUsers().Sum(userNo => GetMaxCount(null, null, userNo));
        }

        /// <summary>
        /// 获取具体的个消息
        /// </summary>
        public List<IChatMessageModel> GetModel(userHistoryModel model)
        {
            return this.dal.GetModel(model);
        }

        /// <summary>
        /// 删除通知记录
        /// </summary>
        public bool Delete(string userNo)
        {
            // Null start and end dates reach the data layer unchanged.
            return this.Delete(null, null, userNo);
        }
        /// <summary>
        /// 删除所有通知记录
        /// </summary>
        public void Delete()
        {
            // Deletes sender by sender, and the result of each call is not used.
            foreach (string userNo in GetNoticeUsers())
            {
                Delete(userNo);
            }
        }
        /// <summary>
        /// 删除通知记录
        /// </summary>
        public bool Delete(DateTime? startDate, DateTime? endDate, string userNo)
        {
            return this.dal.Delete(startDate, endDate, userNo);
        }

        /// <summary>
        /// 发过通知的人（没有通知时为空列表）
        /// </summary>
        private List<string> GetNoticeUsers()
        {
            // A null list from the data layer becomes empty, so the callers above do nothing
            // instead of failing.
            return this.dal.GetNoticeUserLst() ?? new List<string>();
        }
    }
}
