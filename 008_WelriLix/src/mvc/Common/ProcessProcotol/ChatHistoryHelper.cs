/*
 * Keeps a local store of one-to-one, group and notice messages and reconciles it with history
 * fetched from the XMPP server. Each conversation has a cached HistoryParam holding a segment key
 * and the id of the last server message. Messages that share a key count as one continuous stretch
 * of server history, and locally created messages are anchored through ServerMsgId to the server
 * message they followed. GetList reads a page from the database and fills missing parts through
 * GetListFromServer, which waits on an asynchronous XMPP request. It merges segments whose gaps
 * close by rewriting keys, then interleaves local messages and trims the page to the requested
 * count.
 */
using agsXMPP.protocol.client;
using System;
using System.Diagnostics;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using WelriLix.DataAccess.Sqlite;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.XMPP.Json.ChatHistory;
using WelriLix.proxys;
using WelriLix.Common;
using WelriLix.agsXMPPNet.EventArg;
using System.Threading;
using agsXMPP;

namespace WelriLix.mvc.Common.ProcessProcotol
{
    public class ChatHistoryHelper
    {
        public ChatHistoryHelper()
        {

        }

        /// <summary>
        /// Each message type has its own DAL, and every dispatch below picks one by MessageType.
        /// Several methods fall back to the notice DAL for types other than chat and groupchat,
        /// while others ignore those types.
        /// </summary>
        private chatMessageDAL _chatDal = new chatMessageDAL();
        private groupMessageDAL _groupDal = new groupMessageDAL();
        private noticeMessageDAL _noticeDal = new noticeMessageDAL();

        /// <summary>
        /// Created once when the type is initialised. The constructor is still public, and any
        /// other instance would keep its own DALs and its own parameter cache, separate from this
        /// one.
        /// </summary>
        private static ChatHistoryHelper _instance = new ChatHistoryHelper();
        public static ChatHistoryHelper Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// 此字典集合key值为聊天对方的uid，value为当前聊天记录key值
        /// </summary>
        private ConcurrentDictionary<string, HistoryParam> _conDict = new ConcurrentDictionary<string, HistoryParam>();

        #region 插入本地消息Insert（IChatMessageModel model）
        /// <summary>
        /// 插入本地消息Insert（IChatMessageModel model）
        /// </summary>
        /// <param name="model">聊天消息模型</param>
        public void Insert(IChatMessageModel model)
        {
            // A null model is ignored without touching the cache or the database.
            if (model == null)
            {
                return;
            }
            // The message takes the conversation's current segment key so it joins the run that
            // history paging reads. It also becomes the last known server message, which
            // InsertLocalMessage uses to anchor later local messages.
            HistoryParam param = GetParam(model);
            model.Key = param.Key;
            param.LastServerMessageId = model.MsgId;
            model.IsServer = true;
            // The table is chosen from the MsgType stored in the param when it was first created,
            // not from this model. Headline and any other type go to the notice table.
            switch (param.MsgType)
            {
                case MessageType.chat:
                    _chatDal.Insert(model);
                    break;
                case MessageType.groupchat:
                    _groupDal.Insert(model);
                    break;
                case MessageType.headline:
                    //将服务器通知消息保存到通知表中
                    _noticeDal.Insert(model);
                    break;
                default:
                    _noticeDal.Insert(model);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// 增加聊天消息撤回动作
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="msgId"></param>
        public void RevokeMessage(MessageType msgType, string msgId)
        {
            // Only chat and groupchat revokes reach storage; other types are ignored.
            switch (msgType)
            {
                case MessageType.chat:
                    _chatDal.RevokeMessage(msgId);
                    break;
                case MessageType.groupchat:
                    _groupDal.RevokeMessage(msgId);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 删除消息
        /// </summary>
        /// <param name="model"></param>
        public void RemoveMessage(IChatMessageModel model)
        {
            if (model == null) return;
            // Unlike Insert, the type here is derived from the model itself rather than from the
            // cached param.
            MessageType msgType = MessageCatcheProxy.GetMessageType(model);
            switch (msgType)
            {
                case MessageType.chat:
                    _chatDal.Delete(model.id);
                    break;
                case MessageType.groupchat:
                    _groupDal.Delete(model.id);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 插入本地消息Insert（IChatMessageModel model）
        /// </summary>
        /// <param name="model">聊天消息模型</param>
        public void InsertLocalMessage(IChatMessageModel model)
        {
            if (model == null)
            {
                return;
            }
            // A local message gets no segment key here. Instead ServerMsgId points at the newest
            // server message recorded for the conversation, so GetAndLocalModels can later place
            // it right after that message. When the param holds no id yet, the message is stored
            // unanchored, which is the kind GetOnlyFirstModels yields.
            HistoryParam param = GetParam(model);
            model.ServerMsgId = param.LastServerMessageId;
            model.IsServer = false;
            switch (param.MsgType)
            {
                case MessageType.chat:
                    _chatDal.Insert(model);
                    break;
                case MessageType.groupchat:
                    _groupDal.Insert(model);
                    break;
                case MessageType.headline:
                    //将服务器通知消息保存到通知表中
                    _noticeDal.Insert(model);
                    break;
                default:
                    _noticeDal.Insert(model);
                    break;
            }
        }

        public void Init()
        {
            // Drops every cached conversation parameter. The next GetParam for a target creates a
            // fresh HistoryParam, so segment keys and last server ids are not carried over.
            _conDict.Clear();
        }

        /// <summary>
        /// 通过消息id查询服务端消息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="msgIds"></param>
        public IEnumerable<IChatMessageModel> GetServiceChatModels(MessageType type, IEnumerable<string> msgIds)
        {
            // Headline and other types get an empty list rather than null.
            switch (type)
            {
                case MessageType.chat:
                    return _chatDal.GetList(msgIds);
                case MessageType.groupchat:
                    return _groupDal.GetList(msgIds);
                case MessageType.headline:
                    return new List<IChatMessageModel>();
                default:
                    return new List<IChatMessageModel>();
            }
        }

        /// <summary>
        /// 通过消息id查询本地最后一次消息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="serviceMsgIds"></param>
        public IEnumerable<IChatMessageModel> GetLastLocalChatModels(MessageType type, IEnumerable<string> serviceMsgIds)
        {
            IEnumerable<IChatMessageModel> lstLocalModels = GetLocalChatModels(type, serviceMsgIds);
            // Groups in the order the DAL returned the rows and yields the last of each group, so
            // "last" depends on that order. This is an iterator, so nothing is queried until the
            // result is enumerated.
            var lstGroups = from model in lstLocalModels
                        group model by model.TargetId into g
                        select g;
            foreach (var group in lstGroups)
            {
                yield return group.Last();
            }
        }

        /// <summary>
        /// 通过消息id查询本地消息
        /// </summary>
        /// <param name="type"></param>
        /// <param name="serviceMsgIds"></param>
        public IEnumerable<IChatMessageModel> GetLocalChatModels(MessageType type, IEnumerable<string> serviceMsgIds)
        {
            // Unlike GetServiceChatModels, headline and other types return null here.
            switch (type)
            {
                case MessageType.chat:
                    return _chatDal.GetAndLocalModels(serviceMsgIds);
                case MessageType.groupchat:
                    return _groupDal.GetAndLocalModels(serviceMsgIds);
                case MessageType.headline:
                    return null;
                default:
                    return null;
            }
        }

        /// <summary>
        /// 通过服务器返回历史消息，更新服务器消息集合
        /// </summary>
        /// <param name="type"></param>
        /// <param name="models"></param>
        public void UpdateHistoryModels(MessageType type, IEnumerable<IChatMessageModel> models)
        {
            // models must not be null; an empty set changes neither the params nor storage.
            if (!models.Any())
            {
                return;
            }
            // Params are moved first so the conversation's segment key and last server id follow
            // the history just received. Only chat and groupchat rows are then updated; other
            // types change the params alone.
            UpdateHistoryModelOnly(models);
            switch (type)
            {
                case (MessageType.chat):
                    _chatDal.UpdateMessage(models);
                    break;
                case MessageType.groupchat:
                    _groupDal.UpdateMessage(models);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 只更新集合Key的值
        /// </summary>
        /// <param name="models"></param>
        public void UpdateHistoryModelOnly(IEnumerable<IChatMessageModel> models)
        {
            // Models are applied in order, so when several belong to one target the last one's
            // values remain. Example: models for target X with keys K1 then K2 leave X's param at
            // K2 with the second MsgId.
            foreach (IChatMessageModel model in models)
            {
                HistoryParam param = GetParam(model);
                param.Key = model.Key;
                param.LastServerMessageId = model.MsgId;
            }
        }

        /// <summary>
        /// 通过服务器返回历史消息，更新服务器消息集合
        /// </summary>
        /// <param name="type"></param>
        /// <param name="models"></param>
        public void InsertHistoryModels(MessageType type, IEnumerable<IChatMessageModel> models)
        {
            // Each model joins its target's current segment and advances the last server id. After
            // the loop each param points at the last model of that target in enumeration order.
            // The batch is stored only for chat and groupchat.
            foreach (IChatMessageModel model in models)
            {
                HistoryParam param = GetParam(model);
                model.Key = param.Key;
                model.IsServer = true;
                param.LastServerMessageId = model.MsgId;
            }
            switch (type)
            {
                case MessageType.chat:
                    _chatDal.Insert(models);
                    break;
                case MessageType.groupchat:
                    _groupDal.Insert(models);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 初始化消息key
        /// </summary>
        public void InitChatKey(IEnumerable<IChatMessageModel> chatMsgs, MessageType msgType)
        {
            // Null or empty input is a no-op.
            if (chatMsgs == null || !chatMsgs.Any())
            {
                return;
            }
            List<IChatMessageModel> lstSearchServerModels = null;
            IEnumerable<string> msgIds = chatMsgs.Select(m => m.MsgId);
            switch (msgType)
            {
                case MessageType.chat:
                    lstSearchServerModels = _chatDal.GetList(msgIds);
                    break;
                case MessageType.groupchat:
                    lstSearchServerModels = _groupDal.GetList(msgIds);
                    break;
                // Headline and other types leave the params and storage unchanged.
                case MessageType.headline:
                    return;
                default:
                    return;
            }
            // Messages already stored are not inserted again; instead their stored key and MsgId
            // are pushed into the param, so new messages for the same target join that segment.
            // Example: incoming m1, m2, m3 for one target where m1 is stored with key K. The param
            // takes K and m1's id, m1 leaves the list, and m2 and m3 are inserted with key K.
            List<IChatMessageModel> lstInsertModels = chatMsgs.ToList();
            if (lstSearchServerModels != null)
            {
                foreach (IChatMessageModel model in lstSearchServerModels)
                {
                    HistoryParam param = GetParam(model);
                    param.Key = model.Key;
                    param.LastServerMessageId = model.MsgId;
                    lstInsertModels.RemoveAll(m => m.MsgId == model.MsgId);
                }
            }
            // The remaining new messages take the param's key and are marked as server messages,
            // but they do not advance LastServerMessageId.
            foreach (IChatMessageModel model in lstInsertModels)
            {
                HistoryParam param = GetParam(model);
                model.Key = param.Key;
                model.IsServer = true;
            }
            InsertModels(lstInsertModels, msgType);
        }

        /// <summary>
        /// 根据服务器id获取通知消息
        /// </summary>
        /// <param name="ids">服务器id</param>
        /// <returns>通知消息模型</returns>
        public IEnumerable<IChatMessageModel> GetNoticeMessageForIds(IEnumerable<string> ids)
        {
            // Ids are passed straight to the notice DAL; no param is read or changed.
            return _noticeDal.GetList(ids);
        }

        /// <summary>
        /// 获取聊天历史记录
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="time"></param>
        /// <param name="count"></param>
        /// <param name="msgType"></param>
        /// <param name="isContainBorder"></param>
        /// <returns></returns>
        public IEnumerable<IChatMessageModel> GetList(string targetId, string time, int count, MessageType msgType, bool isContainBorder)
        {
            // A zero count returns an empty list without database or server access. The sign of
            // count picks the direction: positive pages back toward older messages, negative pages
            // forward.
            if (count == 0)
            {
                return new List<IChatMessageModel>();
            }
            // The param's key names the segment that newly received messages join.
            var param = GetParam(targetId, msgType);
            string key = param.Key;
            // Rows are sorted oldest first by Mtime parsed with Convert.ToDateTime, which throws
            // on a value it cannot parse.
            IEnumerable<IChatMessageModel> models = GetListForDb(targetId, time, count, msgType).OrderBy(m => Convert.ToDateTime(m.Mtime)).ToList();
            string sTime = time;
            IEnumerable<IChatMessageModel> lstAllModels = null;
            // With no time and a positive count the newest page is wanted. If the newest stored
            // row belongs to the current segment, its Mtime becomes the time, so the private
            // GetList sees its last model at that time and serves the page locally. Otherwise the
            // time stays empty and the server is asked for the newest messages.
            if (string.IsNullOrEmpty(sTime))
            {
                if (count > 0)
                {
                    if (models.Any() && models.Last().Key == key)
                    {
                        sTime = models.Last().Mtime;
                    }
                    lstAllModels = GetList(models, targetId, sTime, count, msgType);
                }
                else
                {
                    lstAllModels = GetList(models, targetId, sTime, count, msgType);
                }
            }
            else
            {
                lstAllModels = GetList(models, targetId, sTime, count, msgType);
            }
            // RemoveBorder gets the caller's original time, not sTime, so a page requested with an
            // empty time keeps all its messages.
            lstAllModels = RemoveBorder(lstAllModels, time, isContainBorder);
            return GetValidModels(lstAllModels, count);
        }

        /// <summary>
        /// 剔除指定环绕时刻的消息
        /// </summary>
        /// <param name="lstModels"></param>
        /// <param name="time"></param>
        /// <returns></returns>
        private IEnumerable<IChatMessageModel> RemoveBorder(IEnumerable<IChatMessageModel> lstModels, string time, bool isContailBorder)
        {
            // A null list passes through; GetValidModels turns it into an empty list.
            if (lstModels == null)
            {
                return lstModels;
            }
            //包含环绕消息则跳出此方法
            if (isContailBorder)
            {
                return lstModels;
            }
            //时间为空表示为获取开始消息
            if (string.IsNullOrEmpty(time))
            {
                return lstModels;
            }

            // Removals go to one copy while the loop walks another, so removing items does not
            // disturb the iteration.
            List<IChatMessageModel> lstAllModels = lstModels.ToList();
            foreach (IChatMessageModel model in lstModels.ToList())
            {
                //当为服务器消息和时间相同则为环绕消息，剔除
                if (model.IsServer && model.Mtime == time)
                {
                    // The anchored local messages go with their server message. Example: time T
                    // over [S1, L1, S2 at T, L2] where L2's ServerMsgId is S2's MsgId gives [S1,
                    // L1].
                    lstAllModels.Remove(model);
                    lstAllModels.RemoveAll(m => !m.IsServer && m.ServerMsgId == model.MsgId);
                    //判断为已到达最初，剔除本地生成且request为空的消息
                    if (model.IsFirst)
                    {
                        // The unanchored local messages are the ones GetLocalFirstModels puts
                        // before the oldest message, so they are removed along with the
                        // first-message border.
                        lstAllModels.RemoveAll(m => !m.IsServer && string.IsNullOrEmpty(m.ServerMsgId));
                    }
                }
            }
            return lstAllModels;
        }

        /// <summary>
        /// 获取有效的指定数量模型
        /// </summary>
        /// <param name="lstModel"></param>
        /// <returns></returns>
        private IEnumerable<IChatMessageModel> GetValidModels(IEnumerable<IChatMessageModel> lstModel, int count)
        {
            if (lstModel == null)
            {
                return new List<IChatMessageModel>();
            }
            int curCount = Math.Abs(count);
            // Lists no longer than |count| are returned unchanged.
            if (lstModel.Count() > curCount)
            {
                List<IChatMessageModel> lstResultModels = new List<IChatMessageModel>();

                // Positive count builds from the newest end backward; negative from the oldest end
                // forward. The walk stops only at a server message once |count| is reached and a
                // server message is already taken. So local messages past the limit stay and at
                // least one server message is kept. Example: count 2 over [S1, S2, L2a, L2b]: L2b
                // and L2a are taken, S2 still goes in because no server message is in yet, and S1
                // stops the walk, giving [S2, L2a, L2b].
                if (count > 0)
                {
                    List<IChatMessageModel> lstReverseModels = lstModel.ToList();
                    lstReverseModels.Reverse();

                    foreach (IChatMessageModel model in lstReverseModels)
                    {
                        if (lstResultModels.Count >= curCount && model.IsServer)
                        {
                            if (lstResultModels.Count(m => m.IsServer) > 0)
                            {
                                break;
                            }
                        }
                        // Inserting at the front keeps the result oldest first while walking
                        // backward.
                        lstResultModels.Insert(0, model);
                    }
                }
                else
                {
                    foreach (IChatMessageModel Model in lstModel.ToList())
                    {
                        if (lstResultModels.Count >= curCount && Model.IsServer)
                        {
                            if (lstResultModels.Count(m => m.IsServer) > 0)
                            {
                                break;
                            }
                        }
                        lstResultModels.Add(Model);
                    }
                }
                return lstResultModels;
            }
            return lstModel;
        }

        /// <summary>
        /// 获取聊天历史记录
        /// </summary>
        /// <param name="targetId">对方ID</param>
        /// <param name="time">索引时间</param>
        /// <param name="count">数量</param>
        /// <param name="msgType">聊天类型</param>
        /// <returns></returns>
        private IEnumerable<IChatMessageModel> GetListForDb(string targetId, string time, int count, MessageType msgType)
        {
            switch (msgType)
            {
                case MessageType.chat:
                    return _chatDal.GetList(targetId, time, count);
                case MessageType.groupchat:
                    return _groupDal.GetList(targetId, time, count);
                // Notices are read by time and count only; targetId does not narrow them.
                case MessageType.headline:
                    return _noticeDal.GetList(time, count);
                default:
                    return _noticeDal.GetList(time, count);
            }
        }

        /// <summary>
        /// 获取指定条数消息
        /// </summary>
        /// <param name="models">预查询消息集合</param>
        /// <param name="targetId">聊天对象</param>
        /// <param name="time">起始时间</param>
        /// <param name="count">显示条数</param>
        /// <param name="msgType">聊天类型</param>
        /// <returns>消息集合</returns>
        private IEnumerable<IChatMessageModel> GetList(IEnumerable<IChatMessageModel> models, string targetId, string time, int count, MessageType msgType)
        {
            // The list is built once so Last and Any below do not enumerate the query again.
            List<IChatMessageModel> lstModels = models.ToList();
            if (count > 0)
            {
                if (lstModels.Any())
                {
                    //查询开始，不需要再去服务器查询
                    if (lstModels.Last().Mtime == time)
                    {
                        return GetPreviousBorderModels(lstModels, count, targetId, msgType);
                    }

                        // Otherwise the server is asked for count messages from the time (or the
                        // newest page when empty), to compare with the newest local row.
                        IEnumerable<IChatMessageModel> lstNewModels = GetListFromServer(targetId, time, count, msgType);
                        if (lstNewModels != null)
                        {
                            // Ordered newest first so the walk below collects server messages
                            // newer than the newest local row until it meets that row's MsgId.
                            var serverModels = lstNewModels.OrderByDescending(m => Convert.ToDateTime(m.Mtime)).ToList();
                            // SetLastModel only records the newest server message for a
                            // newest-page request and only when the param has none.
                            SetLastModel(serverModels.FirstOrDefault(), time, targetId, msgType);
                            List<IChatMessageModel> insertModels = new List<IChatMessageModel>();
                            var firstModel = lstModels.Last();
                            string newKey = string.Empty;
                            bool isFind = false;
                            foreach (IChatMessageModel model in serverModels)
                            {
                                if (model.MsgId == firstModel.MsgId)
                                {
                                    // Overlap found: the newer server messages continue that row's
                                    // segment and take its key.
                                    newKey = firstModel.Key;
                                    isFind = true;
                                    break;
                                }
                                insertModels.Add(model);
                            }
                            if (isFind)
                            {
                                insertModels.ForEach(m => m.Key = newKey);
                                InsertModels(insertModels, msgType);
                                // The result is the local page, extended and interleaved by
                                // GetPreviousBorderModels, followed by the new server messages
                                // reversed into oldest-first order.
                                List<IChatMessageModel> lstResultModels = GetPreviousBorderModels(lstModels, count, targetId, msgType).ToList();
                                insertModels.Reverse();
                                lstResultModels.AddRange(insertModels);
                                // For the newest page, if the conversation's current key differs
                                // from the segment just extended, the current key's rows and the
                                // param are renamed to it. Later incoming messages then join the
                                // extended segment.
                                if (string.IsNullOrEmpty(time) && !string.IsNullOrEmpty(newKey))
                                {
                                    var targetParam = GetParam(targetId, msgType);
                                    if (targetParam.Key != newKey)
                                    {
                                        UpdateModelsKey(new List<string>() { targetParam.Key }, newKey, msgType, targetId);

                                    }
                                }
                                return lstResultModels;
                            }
                            else
                            {
                                // No overlap means the server page cannot be joined to local rows.
                                // A newest page is stored under the conversation's current key; an
                                // older page gets a fresh GUID key, forming a separate segment
                                // that GetContinuousModel may later bridge. Only the server
                                // messages are returned.
                                if (string.IsNullOrEmpty(time))
                                {
                                    newKey = GetParam(targetId, msgType).Key;
                                }
                                else
                                {
                                    var guid = Guid.NewGuid();
                                    newKey = guid.ToString("N");
                                }
                                insertModels.Reverse();
                                insertModels.ForEach(m => m.Key = newKey);
                                InsertModels(insertModels, msgType);
                                return insertModels;
                            }
                        }
                        else
                        {
                            // A null reply (offline, failure or timeout) leaves the page to local
                            // data only.
                            return GetPreviousBorderModels(lstModels, count, targetId, msgType);
                        }
                }
                else
                {
                    List<IChatMessageModel> lstResultModels = new List<IChatMessageModel>();
                    IEnumerable<IChatMessageModel> lstServerModels = GetListFromServer(targetId, time, count, msgType);
                    // isFirst stays true when the server returns null or nothing, so unanchored
                    // local messages are still shown.
                    bool isFirst = true;
                    if (lstServerModels != null && lstServerModels.Any())
                    {
                        lstResultModels = lstServerModels.OrderBy(m => Convert.ToDateTime(m.Mtime)).ToList();
                        // SetModelsFirst marks the oldest message as IsFirst when fewer than
                        // |count| came back, treating that as the start of history.
                        isFirst = SetModelsFirst(lstResultModels, count);
                        SetLastModel(lstResultModels.LastOrDefault(), time, targetId, msgType);
                        // Messages from an empty local store start a new segment under a fresh
                        // GUID key.
                        var guid = Guid.NewGuid();
                        string newKey = guid.ToString("N");
                        lstResultModels.ForEach(m => m.Key = newKey);
                        InsertModels(lstResultModels, msgType);
                    }
                    if (isFirst)
                    {
                        //如果到达第一条并不够显示的数量，则需要获取本地未发送成功的消息
                        IEnumerable<IChatMessageModel> lstLocalModels = GetLocalFirstModels(msgType, targetId);
                        // These go before the oldest server message, matching the order
                        // RemoveBorder expects.
                        lstResultModels.InsertRange(0, lstLocalModels);
                    }
                    return lstResultModels;
                }
            }
            else
            {
                // Paging forward uses only stored rows and sends no server request; rows are
                // interleaved with their anchored local messages.
                if (lstModels.Any())
                {
                    var lstOrderModels = lstModels.OrderBy(m => Convert.ToDateTime(m.Mtime)).ToList();

                    //根据已查询得到的消息和本地消息，重新加载消息集合
                    lstOrderModels = GetAndLocalModels(lstOrderModels, targetId, msgType).ToList();

                    return lstOrderModels;
                }
                return lstModels;
            }
        }

        /// <summary>
        /// 设置本地消息集合最后显示的消息模型
        /// </summary>
        /// <param name="model"></param>
        private bool SetLastModel(IChatMessageModel model, string time, string targetId, MessageType msgType)
        {
            // Only newest-page requests (empty time) may set the last server id. It is set only
            // when the param has none, so an id recorded by Insert is not overwritten.
            if (!string.IsNullOrEmpty(time))
            {
                return false;
            }
            if (model == null)
            {
                return false;
            }
            var param = GetParam(targetId, msgType);
            if (string.IsNullOrEmpty(param.LastServerMessageId))
            {
                param.LastServerMessageId = model.MsgId;
            }
            return true;
        }

        /// <summary>
        /// 获取已经获取过的消息模型或者继续查询后的消息
        /// </summary>
        /// <param name="models"></param>
        /// <param name="count"></param>
        /// <param name="targetId"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        private IEnumerable<IChatMessageModel> GetPreviousBorderModels(IEnumerable<IChatMessageModel> models, int count, string targetId, MessageType msgType)
        {
            bool isSuccess = false;
            // GetContinuousModel may bridge segments with server data and returns models out of
            // time order, so the result is re-sorted oldest first.
            List<IChatMessageModel> chatModels = GetContinuousModel(models, count, targetId, msgType, out isSuccess).OrderBy(m => Convert.ToDateTime(m.Mtime)).ToList();

            int curCount = Math.Abs(count);
            // If the continuous stretch is still short of |count|, older messages are fetched from
            // the server starting at its oldest message's time.
            if (chatModels.Count() < curCount)
            {
                //继续查询历史消息
                IChatMessageModel firstModel = chatModels.First();
                // One extra is requested because the reply can include the boundary message
                // itself. Example: count 20 with 15 local rows gives needCount 6. If the reply's
                // newest is the boundary it is removed, leaving up to 5 to reach 20.
                int needCount = curCount - chatModels.Count() + 1;
                IEnumerable<IChatMessageModel> searchModels = GetListFromServer(targetId, firstModel.Mtime, needCount, msgType);
                if (searchModels != null)
                {
                    List<IChatMessageModel> lstSearchModels = searchModels.OrderBy(m => Convert.ToDateTime(m.Mtime)).ToList();
                    if (lstSearchModels.Any() && lstSearchModels.Last().MsgId == firstModel.MsgId)
                    {
                        //去除该消息，因为其已存在于chatModels中
                        lstSearchModels.Remove(lstSearchModels.Last());
                    }
                    if (!lstSearchModels.Any())//假如没有查询到则设为第一条消息
                    {
                        // Marked both in memory and in storage through SetModelFirst, so the start
                        // of history is remembered on later reads.
                        firstModel.IsFirst = true;
                        SetModelFirst(firstModel, msgType);
                    }
                    else
                    {
                        // The threshold discounts the removed boundary. Example: needCount 6 and a
                        // reply of 4 that includes the boundary leaves 3 against 6 - 1 = 5, so the
                        // oldest of the 3 is marked IsFirst. A full reply of 6 leaves 5 against 5
                        // and nothing is marked.
                        SetModelsFirst(lstSearchModels, needCount - (searchModels.Count() - lstSearchModels.Count));
                        string localKey = firstModel.Key;
                        // Fetched messages join the oldest local row's segment and are stored
                        // before being prepended.
                        lstSearchModels.ForEach(m => m.Key = localKey);
                        InsertModels(lstSearchModels, msgType);
                        chatModels.InsertRange(0, lstSearchModels);
                    }
                }
            }
            // Read before interleaving. Local messages are only added after their server message,
            // so the first element does not change.
            bool isFirst = chatModels.First().IsFirst;
            chatModels = GetAndLocalModels(chatModels, targetId, msgType).ToList();
            if (isFirst)
            {
                // At the start of history, local messages without a server anchor go in front.
                chatModels.InsertRange(0, GetLocalFirstModels(msgType, targetId));
            }
            return chatModels;
        }

        /// <summary>
        /// 设置消息是否刚到达查询底部，需要增加本地生成的消息
        /// </summary>
        /// <param name="models"></param>
        /// <param name="count"></param>
        private bool SetModelsFirst(IEnumerable<IChatMessageModel> models, int count)
        {
            // Returns false for null or empty input, so callers treat it as not having reached the
            // start.
            if (models == null || !models.Any())
            {
                return false;
            }
            count = Math.Abs(count);
            // A reply that filled the request means more history may exist, so nothing is marked.
            if (models.Count() >= count)
            {
                return false;
            }
            var model = models.OrderBy(m => Convert.ToDateTime(m.Mtime)).First();
            // Only the in-memory model is flagged; it is persisted when the caller stores the
            // batch.
            model.IsFirst = true;
            return true;
        }

        /// <summary>
        /// 设置指定消息为第一条，后续加载本地发送过但未成功的消息
        /// </summary>
        /// <param name="model"></param>
        /// <param name="msgType"></param>
        private void SetModelFirst(IChatMessageModel model, MessageType msgType)
        {
            if (model == null)
            {
                return;
            }
            // The flag is persisted through the DAL; types other than chat and groupchat go to the
            // notice DAL.
            switch (msgType)
            {
                case MessageType.chat:
                    _chatDal.SetModelFirst(model);
                    break;
                case MessageType.groupchat:
                    _groupDal.SetModelFirst(model);
                    break;
                default:
                    _noticeDal.SetModelFirst(model);
                    break;
            }
        }

        /// <summary>
        /// 获取已经加载的消息中未发送的消息
        /// </summary>
        /// <param name="models"></param>
        /// <param name="targetId"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        private IEnumerable<IChatMessageModel> GetAndLocalModels(IEnumerable<IChatMessageModel> models, string targetId, MessageType msgType)
        {
            if (models == null)
            {
                return new List<IChatMessageModel>();
            }

            List<IChatMessageModel> lstResultModels = new List<IChatMessageModel>();
            var lstServerMsgIds = models.Select(model => model.MsgId);
            // Local messages anchored to any of these server messages are loaded in one query,
            // then placed right after their anchor. Local messages anchored elsewhere are left
            // out. Example: server [S1, S2] and local L whose ServerMsgId is S2's MsgId give [S1,
            // S2, L].
            IEnumerable<IChatMessageModel> lstAllLocalModels = GetAndLocalModels(msgType, targetId, lstServerMsgIds.ToArray());

            foreach (var model in models.OrderBy(m => Convert.ToDateTime(m.Mtime)))
            {
                lstResultModels.Add(model);
                lstResultModels.AddRange(lstAllLocalModels.Where(m => m.ServerMsgId == model.MsgId));
            }

            return lstResultModels;
        }

        /// <summary>
        /// 获取未发送成功的消息
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="targetId"></param>
        /// <returns></returns>
        private IEnumerable<IChatMessageModel> GetLocalFirstModels(MessageType msgType, string targetId)
        {
            // Types other than chat and groupchat have no local unsent messages here and get an
            // empty list.
            switch (msgType)
            {
                case MessageType.chat:
                    return _chatDal.GetLocalFirstModels(targetId);
                case MessageType.groupchat:
                    return _groupDal.GetLocalFirstModels(targetId);
                default:
                    return new List<IChatMessageModel>();
            }
        }

        /// <summary>
        /// 查询还未加载过的最底部更新消息
        /// </summary>
        /// <param name="msgType"></param>
        /// <returns></returns>
        public IEnumerable<IChatMessageModel> GetOnlyFirstModels(MessageType msgType)
        {
            // This is an iterator, so the DAL is queried when enumeration starts.
            List<IChatMessageModel> lstModel = new List<IChatMessageModel>();
            switch (msgType)
            {
                case MessageType.chat:
                    lstModel = _chatDal.GetOnlyFirstModels();
                    break;
                case MessageType.groupchat:
                    lstModel = _groupDal.GetOnlyFirstModels();
                    break;
                default:
                    break;
            }

            foreach (var model in lstModel)
            {
                // Server messages and local messages that already have an anchor are skipped, so
                // only unanchored local ones are yielded.
                if (model.IsServer || !string.IsNullOrEmpty(model.ServerMsgId))
                {
                    continue;
                }
                yield return model;
            }
        }

        /// <summary>
        /// 随机获取本地聊天消息模型
        /// </summary>
        /// <param name="msgIds"></param>
        /// <returns></returns>
        public IEnumerable<IChatMessageModel> GetAndLocalModels(MessageType msgType, string targetId, params string[] msgIds)
        {
            // msgIds must not be null; an empty array returns an empty list without a query.
            if (!msgIds.Any())
            {
                return new List<IChatMessageModel>();
            }
            List<string> lstMsgIds = msgIds.ToList();
            // Null or empty ids are dropped before the query.
            lstMsgIds.RemoveAll(string.IsNullOrEmpty);
            switch (msgType)
            {
                case MessageType.chat:
                    return _chatDal.GetAndLocalModels(targetId, lstMsgIds.ToArray());
                case MessageType.groupchat:
                    return _groupDal.GetAndLocalModels(targetId, lstMsgIds.ToArray());
                default:
                    return new List<IChatMessageModel>();
            }
        }

        /// <summary>
        /// 查询本地聊天记录并保证连续
        /// </summary>
        /// <param name="chatModels"></param>
        /// <param name="count"></param>
        /// <param name="targetId"></param>
        /// <param name="msgType"></param>
        /// <param name="isSuccess"></param>
        /// <returns></returns>
        private IEnumerable<IChatMessageModel> GetContinuousModel(IEnumerable<IChatMessageModel> chatModels, int count, string targetId, MessageType msgType, out bool isSuccess)
        {
            // isSuccess turns false only when a server request fails.
            isSuccess = true;
            // key stays empty unless more than one segment is found, and the finally block uses
            // that to decide whether anything was merged.
            string key = string.Empty;
            if (chatModels == null || !chatModels.Any())
            {
                return new List<IChatMessageModel>();
            }
            List<IChatMessageModel> lstUpdateChatModels = new List<IChatMessageModel>();
            List<string> updKeyList = new List<string>();
            try
            {
                // Sorted oldest first, then split into runs wherever Key changes from the previous
                // model. Example: keys A, A, B, B, B, C give runs [A, A], [B, B, B], [C].
                var lstOrderModels = chatModels.OrderBy(m => Convert.ToDateTime(m.Mtime)).ToList();
                Dictionary<string, List<IChatMessageModel>> pagingCounts = new Dictionary<string, List<IChatMessageModel>>();
                List<IChatMessageModel> lstTempChatModels = new List<IChatMessageModel>();
                string lastKey = string.Empty;
                //找出Key值不同的聊天记录分割点
                foreach (IChatMessageModel model in lstOrderModels)
                {
                    if (string.IsNullOrEmpty(lastKey))
                    {
                        lastKey = model.Key;
                        lstTempChatModels.Add(model);
                    }
                    else
                    {
                        if (model.Key != lastKey)
                        {
                            lastKey = model.Key;
                            pagingCounts[Guid.NewGuid().ToString("N")] = lstTempChatModels.ToList();
                            lstTempChatModels.Clear();
                        }
                        lstTempChatModels.Add(model);
                    }
                }
                if (lstTempChatModels.Any())
                {
                    pagingCounts[Guid.NewGuid().ToString("N")] = lstTempChatModels.ToList();
                }
                if (pagingCounts.Count == 1)
                {
                    //说明本地已经有连续的消息，数量已够，可以直接返回
                    return chatModels.ToList();
                }
                //以分割点为界进行查询
                List<List<IChatMessageModel>> lstModels = pagingCounts.Values.ToList();
                int curCount = Math.Abs(count);
                // Positive count works from the newest run backward, merging older runs into the
                // newest run's key.
                if (count > 0)
                {
                    key = lstModels.Last().Last().Key;
                    List<IChatMessageModel> lstCurrentModels = new List<IChatMessageModel>();
                    for (int i = lstModels.Count - 1; i > 0; i--)
                    {
                        // maxChatModel is the newest message of the older run and minChatModel the
                        // oldest of the newer run; the server query tries to cover the gap between
                        // them.
                        IChatMessageModel maxChatModel = lstModels[i - 1].Last();
                        IChatMessageModel minChatModel = lstModels[i].First();
                        lstCurrentModels.AddRange(lstModels[i]);
                        // One extra for the boundary message, as in GetPreviousBorderModels.
                        // Example: count 20 with a newest run of 8 requests 13.
                        int curNeedCount = curCount - lstCurrentModels.Count + 1;
                        //获取指定边界模型的count条消息
                        IEnumerable<IChatMessageModel> lstSearchModels = GetListFromServer(targetId, minChatModel.Mtime, curNeedCount, msgType);
                        if (lstSearchModels == null)
                        {
                            // A failed request ends the method with the input unchanged and
                            // isSuccess false; the finally block still stores any merges already
                            // made.
                            isSuccess = false;
                            return chatModels.ToList();
                        }
                        List<IChatMessageModel> lstServiceModels = lstSearchModels.OrderByDescending(m => Convert.ToDateTime(m.Mtime)).ToList();
                        IChatMessageModel firstModel = lstServiceModels.FirstOrDefault();

                        //去除第一个，因为其已存在于chatModels中
                        if (firstModel != null && firstModel.MsgId == minChatModel.MsgId)
                        {
                            lstServiceModels.Remove(firstModel);
                        }

                        // When the reply holds nothing beyond the boundary, no gap check is made
                        // and the older run is merged as well.
                        if (lstServiceModels.Any())
                        {
                            //判断查询得到的消息集合最下端是否和本地消息集合中对应的连续部分的最大消息相同
                            //相同则表示两者重合;不相同表示断开。
                            //当两者断开时返回当前聊天消息集合。
                            bool isSame = false;
                            // The reply is walked newest first. Messages met before the older
                            // run's newest message are gap fillers, kept for storage under the
                            // merged key and added to the result.
                            foreach (IChatMessageModel model in lstServiceModels)
                            {
                                if (model.MsgId == maxChatModel.MsgId)
                                {
                                    isSame = true;
                                    break;
                                }
                                //重合的前一个消息集合，加入结果集合（即临时集合，跳出循环后在赋予新的Key值）
                                lstUpdateChatModels.Add(model);
                                lstCurrentModels.Add(model);
                            }
                            //断开则表示结果集合中已达到所要求的的count条消息，跳出方法
                            if (!isSame)
                            {
                                return lstCurrentModels;
                            }
                        }

                        //将此组消息的key加入修改过key集合中
                        foreach (IChatMessageModel model in lstModels[i - 1])
                        {
                            updKeyList.Add(model.Key);
                            model.Key = key;
                        }

                        // Enough messages were gathered; the result is not in time order, and
                        // callers sort it.
                        if (lstCurrentModels.Count >= curCount)
                        {
                            return lstCurrentModels;
                        }
                    }
                    // Every gap was bridged, so the oldest run completes the stretch.
                    lstCurrentModels.AddRange(lstModels.First());
                    return lstCurrentModels;
                }
                else
                {
                    // Negative count mirrors the above from the oldest run forward. It queries
                    // newer messages with a negated count from the older run's newest time and
                    // bridges to the next run's oldest message.
                    key = lstModels.First().First().Key;
                    List<IChatMessageModel> lstCurrentModels = new List<IChatMessageModel>();
                    for (int i = 0; i < lstModels.Count - 1; i++)
                    {
                        lstCurrentModels.AddRange(lstModels[i]);
                        IChatMessageModel maxChatModel = lstModels[i].Last();
                        IChatMessageModel minChatModel = lstModels[i + 1].First();
                        int curNeedCount = curCount - lstCurrentModels.Count + 1;
                        IEnumerable<IChatMessageModel> lstSearchModels = GetListFromServer(targetId, maxChatModel.Mtime, curNeedCount * -1, msgType);
                        if (lstSearchModels == null)
                        {
                            isSuccess = false;
                            return chatModels.ToList();
                        }
                        List<IChatMessageModel> lstServiceModels = lstSearchModels.OrderBy(m => Convert.ToDateTime(m.Mtime)).ToList();
                        IChatMessageModel firstModel = lstServiceModels.FirstOrDefault();

                        //去除第一个，因为其已存在于chatModels中
                        if (firstModel != null && firstModel.MsgId == maxChatModel.MsgId)
                        {
                            lstServiceModels.Remove(firstModel);
                        }

                        if (lstServiceModels.Any())
                        {
                            //判断查询得到的消息集合最下端是否和本地消息集合中对应的连续部分的最大消息相同
                            //相同则表示两者重合;不相同表示断开。
                            //当两者断开时返回当前聊天消息集合。
                            bool isSame = false;
                            foreach (IChatMessageModel model in lstServiceModels)
                            {
                                if (model.MsgId == minChatModel.MsgId)
                                {
                                    isSame = true;
                                    break;
                                }
                                //重合的前一个消息集合，加入结果集合（即临时集合，跳出循环后在赋予新的Key值）
                                lstUpdateChatModels.Add(model);
                                lstCurrentModels.Add(model);
                            }

                            //断开则表示结果集合中已达到所要求的的count条消息，跳出方法
                            if (!isSame)
                            {
                                return lstCurrentModels;
                            }
                        }

                        //将下一组消息的key加入到需要修改Key的集合中
                        foreach (IChatMessageModel model in lstModels[i + 1])
                        {
                            updKeyList.Add(model.Key);
                            model.Key = key;
                        }


                        if (lstCurrentModels.Count >= curCount)
                        {
                            return lstCurrentModels;
                        }
                    }
                    // Every gap was bridged, so the newest run completes the stretch.
                    lstCurrentModels.AddRange(lstModels.Last());
                    return lstCurrentModels;
                }
            }
            finally
            {
                // Runs on every exit once several runs were found: old keys are rewritten in
                // storage and in the param, and gap fillers are stored under the merged key. It
                // also runs after early returns and failed requests, so merges made up to that
                // point are persisted.
                if (!string.IsNullOrEmpty(key))
                {
                    //修改Key值并导入数据库
                    UpdateModelsKey(updKeyList, key, msgType, targetId);
                    lstUpdateChatModels.ForEach(model => model.Key = key);
                    InsertModels(lstUpdateChatModels, msgType);
                }
            }
        }

        /// <summary>
        /// 向数据库插入某个类型的信息集合
        /// </summary>
        /// <param name="models"></param>
        /// <param name="msgType"></param>
        public void InsertModels(IEnumerable<IChatMessageModel> models, MessageType msgType)
        {
            // Null or empty input is a no-op; types other than chat and groupchat go to the notice
            // table.
            if (models == null || !models.Any())
            {
                return;
            }
            switch (msgType)
            {
                case MessageType.chat:
                    _chatDal.Insert(models.ToList());
                    break;
                case MessageType.groupchat:
                    _groupDal.Insert(models.ToList());
                    break;
                default:
                    _noticeDal.Insert(models.ToList());
                    break;
            }
        }

        /// <summary>
        /// 通过Key值对数据库消息进行赋值
        /// </summary>
        /// <param name="updateKeyList"></param>
        /// <param name="key"></param>
        /// <param name="msgType"></param>
        /// <param name="targetId"></param>
        private void UpdateModelsKey(IEnumerable<string> updateKeyList, string key, MessageType msgType, string targetId)
        {
            // Needs at least one old key and a non-empty new key; otherwise nothing changes.
            if (updateKeyList == null || !updateKeyList.Any())
            {
                return;
            }
            if (string.IsNullOrEmpty(key))
            {
                return;
            }
            updateKeyList = updateKeyList.Distinct().ToList();
            var param = GetParam(targetId, msgType);
            // If the conversation's current segment is among the renamed keys, the param follows,
            // so newly received messages keep joining the merged segment.
            if (updateKeyList.Contains(param.Key))
            {
                param.Key = key;
            }
            switch (msgType)
            {
                case MessageType.chat:
                    _chatDal.UpdateModelsKey(updateKeyList, key);
                    break;
                case MessageType.groupchat:
                    _groupDal.UpdateModelsKey(updateKeyList, key);
                    break;
                default:
                    _noticeDal.UpdateModelsKey(updateKeyList, key);
                    break;
            }
        }

        /// <summary>
        /// 获取聊天历史记录
        /// </summary>
        /// <param name="time"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public IEnumerable<IChatMessageModel> GetListFromServer(string targetId, string time, int count, MessageType msgType)
        {
            // Direction follows the sign of count and the size its absolute value.
            int curCount = Math.Abs(count);
            List<IChatMessageModel> result = new List<IChatMessageModel>();
            //由于服务器返回消息可能有错误，所以增加此滤波循环
            //加大查询结果
            while (true)
            {
                //获取历史记录
                int searchCount = curCount - result.Count + 5;
                if (count < 0)
                {
                    searchCount *= -1;
                }
                IEnumerable<JsonChatHistoryInfo> adativeHistoryList
                    = GetListFromServerOnly(targetId, time, searchCount, msgType);
                // A failed, offline or timed-out request returns null for the whole call,
                // discarding results from earlier rounds.
                if (adativeHistoryList == null)
                {
                    return null;
                }
                List<Message> searchMessage = MessageCatcheProxy.AnalysisMessage(adativeHistoryList, msgType).ToList();
                var lstServerModels = MessageCatcheProxy.AnalysisHistoryMessage(searchMessage, msgType).ToList();
                // A model is kept only if its MsgId was not collected in an earlier round.
                List<IChatMessageModel> lstModels = result.ToList();
                foreach (IChatMessageModel model in lstServerModels)
                {
                    //将上一次未加入到结果集合的消息模型加入
                    if (!lstModels.Exists(m => m.MsgId == model.MsgId))
                    {
                        result.Add(model);
                    }
                }

                // Stops when the server returned fewer messages than asked for, treated as the end
                // of history in that direction, or when enough models are collected.
                if (searchMessage.Count < Math.Abs(searchCount)
                    || result.Count >= curCount)
                {
                    break;
                }
                //否则修改时间继续查询
                if (count > 0)
                {
                    time = searchMessage.First().SendTime;
                }
                else
                {
                    time = searchMessage.Last().SendTime;
                }
            }
            //按照时间进行排序
            result = result.OrderBy(m => Convert.ToDateTime(m.Mtime)).ToList();
            int start = result.Count - curCount;

            // Positive count keeps the newest |count| by Mtime, negative the oldest. Example: 12
            // collected for count 10: positive skips 2, negative takes the first 10.
            if (result.Count > curCount)
            {
                if (count > 0)
                {
                    result = result.Skip(start).ToList();
                }
                else
                {
                    result = result.Take(curCount).ToList();
                }
            }
            return result;
        }

        /// <summary>
        /// 获取服务器历史消息
        /// </summary>
        /// <param name="targetId">目标id</param>
        /// <param name="time">起始时间</param>
        /// <param name="count">消息数量</param>
        /// <param name="msgType">索取类型</param>
        /// <returns></returns>
        public IEnumerable<JsonChatHistoryInfo> GetListFromServerOnly(string targetId, string time, int count, MessageType msgType)
        {
            // An offline user gets null without any request being sent.
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                return null;
            }
            Stopwatch stopwatch = new Stopwatch();
            stopwatch.Start();
            List<JsonChatHistoryInfo> lstModels = null;
            AutoResetEvent mEvent = new AutoResetEvent(false);
            // The XMPP request completes through a callback, and the event lets this method wait
            // for it.
            XMPPServerProxy.Instance.GetChatHistory(msgType, targetId, count, time, (arg) =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    // A successful reply whose payload is not a list yields an empty list. A
                    // failed one is logged and the result stays null.
                    lstModels = arg.UserState as List<JsonChatHistoryInfo> ?? new List<JsonChatHistoryInfo>();
                }
                else
                {
                    LogHelper.WriteLog("获取服务器历史消息失败：" + arg.Status.ToString());
                }
                mEvent.Set();
            });
            // Blocks the calling thread for up to 10 seconds. On timeout null is returned, and a
            // later callback no longer affects the returned value.
            mEvent.WaitOne(10000);
            stopwatch.Stop();
            return lstModels;
        }

        /// <summary>
        /// 获取指定聊天类型的本地参数
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private HistoryParam GetParam(IChatMessageModel model)
        {
            // The type comes from the message content through MessageCatcheProxy, and the
            // conversation from TargetId.
            MessageType msgType = MessageCatcheProxy.GetMessageType(model);
            //聊天对象
            string targetId = model.TargetId;
            return GetParam(targetId, msgType);
        }

        /// <summary>
        /// 获取本地参数字典（当类型为公告时会使用固定的目标id）
        /// </summary>
        /// <param name="targetId"></param>
        /// <param name="msgType"></param>
        /// <returns></returns>
        private HistoryParam GetParam(string targetId, MessageType msgType)
        {
            // All headline messages share one entry under a fixed id, whatever their sender.
            if (msgType == MessageType.headline)
            {
                targetId = "headline_bb";
            }
            // GetOrAdd keeps the first entry for a target, so its MsgType is fixed at creation.
            // The HistoryParam built for this call is discarded when an entry already exists.
            return _conDict.GetOrAdd(targetId, new HistoryParam() { TargetId = targetId, MsgType = msgType });
        }
    }
}
