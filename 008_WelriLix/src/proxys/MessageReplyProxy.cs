/*
 * Holds the reply texts of one kind, quick replies or automatic replies, in memory and keeps that
 * list in step with the messageReplyDAL table. The constructor picks the kind from its key and
 * loads every saved reply at once. Reads then come from the cached list, while insert, update,
 * default-change and delete write to the database and patch the list. Only quick replies raise
 * notifications after a change, through SendNotification with the constants declared here.
 * UpdateReplyIsDefault clears the flag on every other cached reply, and Delete calls it again so
 * that a remaining reply holds the flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.PlainObject.Sqlite;
using WelriLix.DataAccess.Sqlite;

namespace WelriLix.proxys
{
    public class MessageReplyProxy : ProxyBase
    {
        /// <summary>
        /// 快捷回复添加
        /// </summary>
        public const string QUICKREPLY_ADD = "QuickReplyAdd";
        /// <summary>
        /// 快捷回复修改
        /// </summary>
        public const string QUICKREPLY_UPDATE = "QuickReplyUpdate";
        /// <summary>
        /// 快捷回复删除
        /// </summary>
        public const string QUICKREPLY_DELETE = "QuickReplyDelete";
        /// <summary>
        /// 设为默认
        /// </summary>
        public const string QUICKREPLY_ISDEFAULT_CHANGE = "QuickReplyIsDefaultChange";
        /// <summary>
        /// 快捷回复导航
        /// </summary>
        public const string QUICKREPLY_MAIN_NAVIGATION = "QuickReplyMainNavigation";
        /// <summary>
        /// 快捷回复设置缓存
        /// </summary>
        public const string QUICKREPLY_NAVIGATION = "QuickReplyNavigation";

        /// <summary>
        /// 自动回复缓存key
        /// </summary>
        public const string AUTOREPLY = "AutoReplyProxy";
        /// <summary>
        /// 快捷回复缓存key
        /// </summary>
        public const string QUICKREPLY = "QuickReplyProxy";

        /// <summary>
        /// Derived from the key in the constructor: QUICKREPLY gives quick replies, and any other
        /// key gives automatic replies.
        /// </summary>
        private ReplyType replyType;

        /// <summary>
        /// 模型信息
        /// </summary>
        private List<messageReplyModel> lstModel;
        /// <summary>
        /// 自动回复数据访问层
        /// </summary>
        private messageReplyDAL dal;
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="key">缓存的key</param>
        public MessageReplyProxy(string key) : base(null) 
        {
            _key = key;
            replyType = key == QUICKREPLY ? ReplyType.QuickReply : ReplyType.AutoReply;
            this.dal = new messageReplyDAL();
            // GetAllReplyModel is called only here, so the list is not reloaded from the table
            // afterwards.
            GetAllReplyModel();
        }

        protected override void Init()
        {
            
        }

        /// <summary>
        /// 获取所有的设置信息
        /// </summary>
        private void GetAllReplyModel()
        {           
            this.lstModel = dal.Get(replyType);
            // A null result becomes an empty list, so later methods can add to it and enumerate
            // it.
            if (this.lstModel == null)
            {
                this.lstModel = new List<messageReplyModel>();
            }
        }

        /// <summary>
        /// 获取自动回复列表
        /// </summary>
        /// <returns></returns>
        public List<messageReplyModel> GetAllModel()
        {
            if (this.lstModel == null)
                return new List<messageReplyModel>();
            return this.lstModel;
        }

        /// <summary>
        /// 根据ID获取模型
        /// </summary>
        /// <param name="id">ID</param>
        /// <returns>模型</returns>
        public messageReplyModel GetModel(int id)
        {
            // Exists and Find both match on id, and an id not in the cache returns null.
            if (lstModel != null && this.lstModel.Exists(m => m.id == id))
            {
                return this.lstModel.Find(m => m.id == id);
            }
            return null;
        }

        /// <summary>
        /// 获取第一个模型
        /// </summary>
        /// <returns>模型</returns>
        public messageReplyModel GetFirstModel()
        {
            if (lstModel != null && this.lstModel.Count > 0)
            {
                return this.lstModel[0];
            }
            return null;
        }

        /// <summary>
        /// 获取默认模型
        /// </summary>
        /// <returns>默认对象</returns>
        public messageReplyModel GetDefaultModel()
        {
            if (lstModel == null || this.lstModel.Count == 0)
                return null;

            // The first reply flagged default wins; with none flagged, the first in list order is
            // returned, so a non-empty list always yields a model.
            if (this.lstModel.Count(m => m.IsDefault) > 0)
            {
                return this.lstModel.FirstOrDefault(m => m.IsDefault);
            }
            return this.lstModel[0];
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="message">要回复的信息</param>
        /// <param name="model">模型</param>
        /// <returns>状态</returns>
        public int Insert(string message,ref messageReplyModel model)
        {
            return Insert(message, false, ref model);
        }

        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="message">要回复的信息</param>
        /// <param name="isDefault">是否默认</param>
        /// <param name="model">模型</param>
        /// <returns>状态</returns>
        public int Insert(string message, bool isDefault, ref messageReplyModel model)
        {
            model = new messageReplyModel();
            model.IsDefault = isDefault;
            model.Message = message;
            model.ReplyType = this.replyType;

            // The value returned by dal.Insert is stored as the new model's id, and the model is
            // added to the cache with it.
            int status = dal.Insert(model);
            model.id = status;
            this.lstModel.Add(model);
            if (this.replyType == ReplyType.QuickReply)
            {
                SendNotification(MessageReplyProxy.QUICKREPLY_ADD,model);
            }
            return 0;
        }

        /// <summary>
        /// 更新数据 isDefault
        /// </summary>
        /// <param name="id">主键</param>
        public bool UpdateReplyIsDefault(int id)
        {
            // The cache changes only if the database update succeeds. The matching reply is then
            // set default and every other reply is cleared, so an id missing from the cache leaves
            // none flagged in memory.
            bool success = dal.UpdateReplyIsDefault(id,this.replyType);
            if (success)
            {
                foreach (messageReplyModel model in this.lstModel)
                {
                    if (model.id == id)
                    {
                        model.IsDefault = true;
                        if (this.replyType == ReplyType.QuickReply)
                        {
                            // The notification carries the model that became default.
                            SendNotification(MessageReplyProxy.QUICKREPLY_ISDEFAULT_CHANGE, model);
                        }
                    }
                    else
                    {
                        model.IsDefault = false;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// 更新数据 message
        /// </summary>
        /// <param name="id">主键</param>
        /// <param name="message">message</param>
        public bool UpdateMessage(int id, string message)
        {          
            var model = this.lstModel.Find(m => m.id == id);
            if (model != null)
            {
                // The cached text is changed before the write, so it holds the new message even
                // when dal.Update returns false; an id not in the cache returns false without
                // touching the database.
                model.Message = message;
                bool status = dal.Update(model);
                if (status && this.replyType == ReplyType.QuickReply)
                {
                    SendNotification(MessageReplyProxy.QUICKREPLY_UPDATE, model);
                }
                return status;
            }
            return false;
        }

        /// <summary>
        /// 删除该项标签
        /// </summary>
        /// <param name="id"></param>
        public void Delete(int id)
        {
            // The result of the database delete is not checked; the cache entry is removed either
            // way.
            this.dal.Delete(id);
            this.lstModel.RemoveAll(m => m.id == id);
            if (this.replyType == ReplyType.QuickReply)
            {
                // The notification passes the deleted id, not a model.
                SendNotification(MessageReplyProxy.QUICKREPLY_DELETE, id);
            }
            // Re-selects a default after removal: the existing default, or else the first
            // remaining reply, goes to UpdateReplyIsDefault so the database and cache agree on it;
            // an empty list skips this step.
            var model = this.GetDefaultModel();
            if (model != null)
            {
                if (id == model.id)
                {
                    return;
                }
                else
                {
                    UpdateReplyIsDefault(model.id);
                }
            }
        }
    }
}
