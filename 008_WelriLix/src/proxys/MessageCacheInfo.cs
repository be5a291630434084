/*
 * Keeps a per-conversation cache of chat messages for one target user or group, and decides what a
 * chat view receives when it opens. WriteMessage and WriteSendingMessage put incoming and outgoing
 * messages into a pending queue, and WriteMessage also tracks the unread count, the last model and
 * the first history time. ReadMessage and the parameterless ReadHistoryMessage drain that queue
 * and copy its tail into a small history queue. When the drained messages do not cover the unread
 * count, or no history is cached, they top up from stored chat history. Send results, removals and
 * revokes later look messages up in these two queues, and the locked members all share one lock
 * object.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Sqlite;
using WelriLix.DataAccess.Sqlite;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.proxys;
using agsXMPP.protocol.client;
using WelriLix.mvc.proxys.GroupDir;

namespace WelriLix.proxys
{
    /// <summary>
    /// 消息缓存对象。
    /// </summary>
    public class MessageCacheInfo
    {
        /// <summary>
        /// 目标用户的ID。
        /// </summary>
        private string _targertId;
        /// <summary>
        /// 消息类型，单术消息还是还会议消息。
        /// </summary>
        private MessageType _msgType;
        /// <summary>
        /// 消息缓存的最大数量。
        /// </summary>
        private int _maxLoadCount = 20;
        /// <summary>
        /// 消息历史缓存的最大数量。
        /// </summary>
        private int _maxHistoryCount = 5;
        /// <summary>
        /// Single monitor for both queues, UnreadCount, LastModel and _historyTime in every method
        /// that locks; ReadMessageOnly relies on its callers already holding it.
        /// </summary>
        private object _lockObj;
        /// <summary>
        /// 是否已经读取过历史记录。
        /// </summary>
        private bool _isReadHistory;
        /// <summary>
        /// 历史记录的日期。回话框同此对象一同维护。
        /// </summary>
        private string _historyTime;

        /// <summary>
        /// 构造，传入目标ID和消息类型，如向目标用户发消息，为User类型。
        /// </summary>
        /// <param name="targetId">目标用户或会议ID。</param>
        /// <param name="msgType">消息类型。</param>
        public MessageCacheInfo(string targetId, MessageType msgType)
        {
            // Field initializers have already run at this point, so the pending queue is sized 20
            // and the history queue 5; ReadMessageOnly reads the history size back through
            // MaxLength.
            this._queueMessage = new LimitList<IChatMessageModel>(_maxLoadCount);
            this._queueHistoryMessage = new LimitList<IChatMessageModel>(_maxHistoryCount);
            this._lockObj = new Object();
            this._isReadHistory = false;
            // Empty means there is no anchor yet; the first WriteMessage or successful
            // WriteSendCompleteMessage fills it, and WriteOfflineMessage overwrites it.
            this._historyTime = String.Empty;
            this._targertId = targetId;
            this._msgType = msgType;
        }

        /// <summary>
        /// 最后缓存的模型。
        /// </summary>
        public IChatMessageModel LastModel { get; private set; }
        /// <summary>
        /// 未读消息的条目。
        /// </summary>
        public int UnreadCount { get; private set; }

        /// <summary>
        /// 缓存消息的队列。
        /// </summary>
        private LimitList<IChatMessageModel> _queueMessage { get; set; }
        /// <summary>
        /// 历史消息的队列。
        /// </summary>
        private LimitList<IChatMessageModel> _queueHistoryMessage { get; set; }

        /// <summary>
        /// 写消息入缓存，为处理中的消息，处理成功后重置状态通知UI进行呈现。
        /// </summary>
        /// <param name="model">为处理中的聊天消息模型。</param>
        public void WriteSendingMessage(IChatMessageModel model)
        {
            // Only queued; UnreadCount and LastModel are left unchanged for outgoing messages.
            lock (_lockObj)
            {
                this._queueMessage.Add(model);
            }
        }

        /// <summary>
        /// 移除消息
        /// </summary>
        /// <param name="removeModel">要移除的消息。</param>
        public void RemoveMessage(IChatMessageModel removeModel)
        {
            lock (_lockObj)
            {
                // Both loops walk a ToList copy so Remove can run without breaking the enumerator;
                // matching is by id, and only the first match is removed.
                foreach (var model in _queueMessage.ToList())
                {
                    if (model.id == removeModel.id)
                    {
                        this._queueMessage.Remove(model);
                        // A hit in the pending queue lowers UnreadCount by one, floored at zero,
                        // whether or not that message was counted as unread; a hit in history
                        // leaves the count alone.
                        if (UnreadCount > 0)
                        {
                            UnreadCount--;
                        }
                        return;
                    }
                }
                foreach (var model in _queueHistoryMessage.ToList())
                {
                    if (model.id == removeModel.id)
                    {
                        this._queueHistoryMessage.Remove(model);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// 撤回消息。
        /// </summary>
        /// <param name="msgId">消息ID。</param>
        public void RevokeMessage(string msgId)
        {
            // Matches on MsgId rather than id, checks pending messages before history, and hands
            // only the first match to MessageCatcheProxy.RevokeMessage; the cached model is not
            // removed here.
            foreach (var model in _queueMessage.ToList())
            {
                if (model.MsgId == msgId)
                {
                    MessageCatcheProxy.RevokeMessage(model);
                    return;
                }
            }
            foreach (var model in _queueHistoryMessage.ToList())
            {
                if (model.MsgId == msgId)
                {
                    MessageCatcheProxy.RevokeMessage(model);
                    return;
                }
            }
        }

        
        /// <summary>
        /// 处理消息成功后写消息模型入对象缓存。
        /// </summary>
        /// <param name="msgId">消息ID</param>
        /// <param name="isSuccess">是否处理成功。</param>
        /// <param name="time">消息时间。</param>
        public void WriteSendCompleteMessage(string msgId,bool isSuccess,string time)
        {
            lock (_lockObj)
            {
                // Looks only in the history queue, so a sending message is found only after
                // ReadMessageOnly has moved it out of the pending queue; otherwise the call does
                // nothing.
                var model = _queueHistoryMessage.FirstOrDefault(m => m.MsgId == msgId);
                if (model == null)
                {
                    return;
                }
                //处理不成功的时候，从队列里面删除该模型即可。
                if(!isSuccess)
                {
                    this._queueHistoryMessage.Remove(model);
                    return;
                }
                // On success the given time replaces the model's Mtime and becomes the history
                // anchor if none exists yet.
                model.Mtime = time;

                if (String.IsNullOrEmpty(_historyTime))
                {
                    _historyTime = model.Mtime;
                }
            }
        }

        /// <summary>
        /// 写消息入缓存，为收到的消息。
        /// </summary>
        /// <param name="model">收到的聊天消息模型。</param>
        /// <param name="isNotRead">表示是否在收到此消息时未读。无需所有在显示此消息时均未读的地方均增减reduceUnRead时调用；可能未读包括会话窗口置顶、消息盒子最小化等情况下，可以增加未读条目。</param>
        public void WriteMessage(IChatMessageModel model,bool isNotRead)
        {
            lock (_lockObj)
            {
                this._queueMessage.Add(model);
                this.LastModel = model;
                if (isNotRead)
                {
                    // Unread is counted only when the caller says so; ReadMessageOnly resets it to
                    // zero.
                    this.UnreadCount++;
                }
                // Only the first message written sets the anchor; later ones do not move it.
                if (String.IsNullOrEmpty(_historyTime))
                {
                    _historyTime = model.Mtime;
                }
            }
        }

        /// <summary>
        /// 写离线消息入对象缓存
        /// </summary>
        /// <param name="model"></param>
        /// <param name="unreadcount"></param>
        /// <param name="time">读取离线消息时已经处理过最后一条离线消息的时间。</param>
        public void WriteOfflineMessage(IChatMessageModel model,int unreadcount,string time)
        {
            // Replaces rather than adds to the unread count and anchor, and leaves both queues
            // unchanged.
            this.LastModel = model;
            this.UnreadCount = unreadcount;
            _historyTime = time;
        }

        /// <summary>
        /// 读取历史记录数量条。
        /// </summary>
        /// <param name="count">要读取的数量。</param>
        /// <returns>结果集。</returns>
        public IEnumerable<IChatMessageModel> ReadHistoryMessage(int count)
        {
            // Queries stored history for this target and message type starting from _historyTime,
            // asking for count rows; a null result becomes an empty list so callers can enumerate
            // without checks.
            return ChatHistoryHelper.Instance.GetList
                (_targertId, _historyTime, count, _msgType, true) ?? new List<IChatMessageModel>();
        }

        bool _isExists = false;

        /// <summary>
        /// 直接返回已经验证了的结果，如果没有则验证，已经验证并存在则返回True;
        /// </summary>
        public bool GetIsExists()
        {
            // Only a true result is cached; a false result is recomputed on every call, so a user
            // or group that appears later is picked up.
            if (_isExists)
            {
                return _isExists;
            }

            switch (_msgType)
            {
                case MessageType.chat:
                      _isExists = UserProxy.Instance.GetUserBy(_targertId) != null;
                    break;
                case MessageType.groupchat:
                      _isExists = GroupFactory.GetGroupModel(_targertId) != null;
                    break;
                // Headline messages need no lookup and always count as existing; any other type
                // gives false.
                case MessageType.headline:
                    _isExists = true;
                    break;
                default:
                    _isExists = false;
                    break;
            }
            return _isExists;
        }

        /// <summary>
        /// 注意使用Lock
        /// 读取消息记录，并返回；//如果历史记录为空，或者已经读取过历史记录
        /// </summary>
        /// <returns>现读取, _unreadCount 条未读消息，
        /// 及，_historyCount/2条历史记录，如果均没有则返回Null</returns>
        public Dictionary<int, List<IChatMessageModel>> ReadHistoryMessage()
        {
            // Key 0 holds the history messages and key 1 the main message list; both keys are
            // always set, possibly to empty lists.
            Dictionary<int, List<IChatMessageModel>> dic = new Dictionary<int, List<IChatMessageModel>>();
            List<IChatMessageModel> queueHistoryMessage = new List<IChatMessageModel>();

            //从缓存队列读出消息，并同时清理对象中的数据。
            List<IChatMessageModel> queue = new List<IChatMessageModel>();

            int unRead = 0;
            // Snapshot and drain happen under the lock; the database reads below run outside it,
            // and the lock is taken again only to merge results back.
            lock (_lockObj)
            {
                //此次未读消息条目。
                unRead = this.UnreadCount;
                //获取已读消息缓存。
                queueHistoryMessage = this._queueHistoryMessage.ToList();
                 //获取未读消息队列。
                queue = this.ReadMessageOnly();
            }

            //如果未读消息已经大于等于20条则取最后20条。
            if (queue.Count >= _maxLoadCount)
            {
                // Keeps the last 20 entries in queue order, so 27 drained messages drop the first
                // 7; no history list is returned in this case.
                queue.RemoveRange(0, queue.Count - _maxLoadCount);
                queueHistoryMessage.Clear();
            }
            //如果消息不足20条。
            //包含需要读出已读消息队列数据的情况。
            else
            {
                //计算未读队列的读取情况为已读取条目。
                int read = this.GetUnReadCount(queue);

                //如果读取条目数量不足缓冲，需要读取历史记录加到历史记录对象中。
                if (read < unRead)
                {
                    //历史记录中应该存在的条目。
                    int shouldInQueueHistory = unRead - read;

                    //从数据库读取历史记录。
                    //用于读取的表内数据，已经存在于缓冲队列中的条目。
                    var hisQueue = ReadHistoryMessage(_maxLoadCount + _maxHistoryCount).Reverse().ToList();

                    // Drops rows whose MsgId is already in queue; it iterates a copy because
                    // hisQueue changes inside the loop.
                    foreach (var model in hisQueue.ToList())
                    {
                        //如果，读出的数据队列中有数据，已经存在于存在与缓存队列中，则把已经存在于缓存中的数据过滤掉。
                        if (queue.Exists(m => m.MsgId == model.MsgId))
                            //从读取的队列中删去这个对象。
                            hisQueue.Remove(model);
                    }

                    //清除数据库读取的数据。
                    queueHistoryMessage.Clear();

                    //循环读取的数据，把收到的消息装载到待显示的数据结果集中。
                    for (int i = 0; i < hisQueue.Count(); i++)
                    {
                        // Each row goes to the front of queue; the loop ends when queue holds 20
                        // entries or when enough received rows have been added.
                        var model = hisQueue[i];
                        //追加到，消息缓置结果集。
                        queue.Insert(0, model);
                        //如果消息缓存中的数据达到20条则退出当次消息补充。
                        if (queue.Count >= _maxLoadCount)
                            break;
                        //如果是读的消息判断是否装载完成。
                        if (MessageCatcheProxy.GetMessageIsReceive(model))
                        {
                            // Only received rows count toward the gap; once it reaches zero, the
                            // rows after this one feed the history result and the loop ends.
                            shouldInQueueHistory--;
                            if (shouldInQueueHistory <= 0)
                            {
                                //当前装载的消息条目数，除装载数已经为0。
                                var enoughRemainLoadCount = hisQueue.Skip(i + 1).ToList();
                                //补充最多5条历史消息。
                                for (int j = 0; j < (enoughRemainLoadCount.Count > _maxHistoryCount ? _maxHistoryCount : enoughRemainLoadCount.Count); j++)
                                {
                                    // With 9 rows remaining, j covers only the first 5; with 3
                                    // remaining, all 3 are taken, each inserted at the front.
                                    queueHistoryMessage.Insert(0, enoughRemainLoadCount[j]);
                                }
                                break;
                            }
                        }
                    }

                    //合并历史记录到对象缓存中。
                    if (queue.Any())
                    {
                        // Rebuilds the cached history with the displayed list first, followed by
                        // the entries that were cached before.
                        lock (_lockObj)
                        {
                            //添加已经取出的记录。
                            var alist = this._queueHistoryMessage.ToList();
                            //移除队列中的记录。
                            this._queueHistoryMessage.Clear();
                            //把读出的结果封装入队列。 
                            queue.ForEach(model => this._queueHistoryMessage.Add(model));   
                            //补漏。
                            alist.ForEach(model => this._queueHistoryMessage.Add(model));
                           
                        }
                    }
                }
                //读取历史消息未超过未读数量。
                else
                {
                    //如果没有读出“历史缓存”数据，读取消息服务器。
                    if (!queueHistoryMessage.Any())
                    {
                        // No cached history: fetches 7 rows (5 + 2); after duplicates of queue are
                        // removed, at most 5 are kept.
                        var tempList = ReadHistoryMessage(_maxHistoryCount+2).ToList();

                        foreach (var model in tempList.ToList())
                        {
                            //如果，读出的数据队列中有数据，已经存在于存在与缓存队列中，则把已经存在于缓存中的数据过滤掉。
                            if (queue.Exists(m => m.MsgId == model.MsgId))
                            {
                                tempList.Remove(model);
                            }
                        }
                        //列表大于5则裁减
                        while (tempList.Count > _maxHistoryCount)
                        {
                            // Trims from the front, so 7 remaining rows lose their first 2.
                            tempList.RemoveAt(0);
                        }
                        //移交到queueHistoryMessage.
                        queueHistoryMessage = tempList;
                        //Begin 存放到历史消息结果集缓存
                        lock (_lockObj)
                        {
                            // Merges into the cache only when the fetch found rows and the cache
                            // holds fewer than 5 entries; the returned list is set either way.
                            if (queueHistoryMessage.Any() && this._queueHistoryMessage.Count < _maxHistoryCount)
                            {
                                //添加已经取出的记录。
                                var alist = this._queueHistoryMessage.ToList();
                                //移除队列中的记录。
                                this._queueHistoryMessage.Clear();
                                //把读出的结果封装入队列。 
                                queueHistoryMessage.ForEach(model => this._queueHistoryMessage.Add(model));
                                //补漏。
                                alist.ForEach(model => this._queueHistoryMessage.Add(model));
                            }                           
                        }
                        //End 
                    }

                }
            }

            dic[0] = queueHistoryMessage;
            dic[1] = queue;
            return dic;
        }

        /// <summary>
        /// 计算未读消息的条目数。
        /// </summary>
        /// <param name="items">消息列表。</param>
        /// <returns>未读消息的条目数。</returns>
        private int GetUnReadCount(IEnumerable<IChatMessageModel> items)
        {
            // Passes the method group as the predicate, so this counts messages
            // GetMessageIsReceive accepts, not an unread flag.
            return items.Count(MessageCatcheProxy.GetMessageIsReceive);
        }

        /// <summary>
        /// 读取缓存中的未读取消息。
        /// </summary>
        /// <returns>读取到的消息列表。</returns>
        private List<IChatMessageModel> ReadMessageOnly()
        {
            // The caller must hold _lockObj. Draining the pending queue and zeroing UnreadCount
            // means that a read marks everything read.
            var list = this._queueMessage.ToList();
            this._queueMessage.Clear();
            this.UnreadCount = 0;
            if (list.Any())
            {
                //消息右越界则只追加最后一条数据；否则追加消息越界的最后一条数量。
                int skip = list.Count - this._queueHistoryMessage.MaxLength;
                if (skip < 0)
                    skip = 0;
                    //从最后一条数据逐条添加，
                foreach (var model in list.Skip(skip))
                {
                    this._queueHistoryMessage.Add(model);
                }
            }
            // Returns every drained message, not just the part copied into history.
            return list;
        }

        /// <summary>
        /// 读取消息记录，并返回。
        /// </summary>
        /// <returns>获取到的消息记录。</returns>
        public List<IChatMessageModel> ReadMessage()
        {
            List<IChatMessageModel> list = null;

            // Takes the lock that ReadMessageOnly does not take itself.
            lock (_lockObj)
            {
                list = this.ReadMessageOnly();
            }
            return list;
        }
    }
}
