/*
 * Keeps the recent-chat list in step with the local message cache. Messenger notifications either
 * queue a target id or update matching entries in place. A long-running background task takes ids
 * off the queue and runs HistoryDataHandel, which reads the cache for that id and then removes,
 * inserts or updates the entry and re-sorts the list. Each Insert, Remove and Sort of
 * _historyItems, and the search in GetHistoryModel, runs inside SyncContextSend, so the worker
 * waits while the list changes on the synchronization context. Initialize must create the
 * collection and the queue before the worker starts and Load enqueues ids.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using AgsXmpp.protocol.extensions.revoke;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Sqlite;
using WelriLix.proxys;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.ChatHistory
{
    public class ChatHistoryListControlModel: CommonModelBase
    {
        private ICollectionView _filterView;

        /// <summary>
        /// 历史记录
        /// </summary>
        private ObservableCollection<ChatHistoryListInfo> _historyItems;
        /// <summary>
        /// 历史记录列表
        /// </summary>
        public ObservableCollection<ChatHistoryListInfo> HistoryItems
        {
            get
            {
                return
                    _historyItems;
            }
            set
            {
                Set(() => HistoryItems, ref _historyItems, value);
            }
        }

        /// <summary>
        /// 历史队列
        /// </summary>
        private ConcurrentQueue<string> _conQueueHistory;

        protected override void Initialize()
        {
            base.Initialize();
            _historyItems = new ObservableCollection<ChatHistoryListInfo>();
            _conQueueHistory = new ConcurrentQueue<string>();
            // The worker polls _conQueueHistory, so the queue has to exist first; Load then
            // enqueues every cached chat id, and the worker builds the entries from them after
            // Initialize returns.
            CreateHistoryThread();
            Load();
        }



        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            // A cache update only enqueues the id; the list changes later, on the worker.
            Messenger.Default.Register<string>(this, MessengerTokenEnum.MessageCacheUpdate, MessageCacheUpdate);
            Messenger.Default.Register<string>(this, MessengerTokenEnum.OrganUpdateOk, OrganUpdateOk);
            Messenger.Default.Register<string>(this, MessengerTokenEnum.UserHeaderChanged, UserHeaderChanged);
            Messenger.Default.Register<State>(this, MessengerTokenEnum.UserStatusChanged, UserStatusChanged);
            Messenger.Default.Register<string>(this, MessengerTokenEnum.ChangeSubject, ChangeSubject);
            // Revokes are handled on the calling thread rather than through the queue.
            Messenger.Default.Register<Revoke>(this, MessengerTokenEnum.RevokeMessage, RevokeMessage);
        }

        /// <summary>
        /// 过滤出历史记录列表中的未知人
        /// </summary>
        private void FilterUnkownUser()
        {
            _filterView = CollectionViewSource.GetDefaultView(_historyItems);
            // The view hides any entry whose IsExists is false and any object that is not a
            // ChatHistoryListInfo.
            _filterView.Filter = o =>
                {
                    var info = o as ChatHistoryListInfo;
                    if (info == null)
                    {
                        return false;
                    }
                    return info.IsExists;
                };
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
        }

        /// <summary>
        /// 处理撤回消息
        /// </summary>
        private void RevokeMessage(Revoke revoke)
        {
            if (revoke == null)
            {
                return;
            }
            var info = GetHistoryModel(revoke.ChatId);
            if (info == null)
            {
                return;
            }
            // Only a revoke of the message the entry currently shows as its latest one needs the
            // entry rebuilt; e.g. if the entry shows MsgId "m2", a revoke of "m1" is ignored.
            if (info.MsgId != revoke.MsgId)
            {
                return;
            }
            // Re-reads the cache for this chat, so the entry takes whatever the cache now holds as
            // its last message, or is removed if nothing is left.
            HistoryDataHandel(revoke.ChatId);
        }

        /// <summary>
        /// 处理群名称变化
        /// </summary>
        /// <param name="targetId"></param>
        private void ChangeSubject(string targetId)
        {
            var info = GetHistoryModel(targetId);
            if (info == null)
                return;

            // Both the list entry and the group model must exist; otherwise the change is ignored.
            var groupModel = GroupFactory.GetGroupModel(targetId);
            if (groupModel == null)
                return;

            info.UserName = groupModel.NodeName;
        }
        /// <summary>
        /// 用户状态更新处理
        /// </summary>
        /// <param name="state"></param>
        private void UserStatusChanged(State state)
        {
            // When the current user goes offline, null makes UpdateUserStatus refresh the icon of
            // every entry; otherwise only entries for that user are refreshed.
            if (state.UserNo == UserProxy.Instance.CurrentUserNo &&state.UserState == UserState.Offline)
            {
                UpdateUserStatus(null);
                return;
            }
            UpdateUserStatus(state.UserNo);
        }

        private void UserHeaderChanged(string userNo)
        {
            UpdateUserStatus(userNo);
        }

        /// <summary>
        /// Rebuilds the list after the organization data reloads: refresh every entry, drop entries
        /// whose chat is no longer cached, queue every cached id so missing entries are added and
        /// existing ones updated, then refresh all header icons. The argument is never read, which
        /// lets Load pass null.
        /// </summary>
        private void OrganUpdateOk(string obj)
        {
            //获取本地缓存中的所有聊天消息列表
            var chatData = MessageCatcheProxy.Instance.GetAllHistoryMessage();

            //把不在本地消息缓存中的聊天删除
            //这里专门用ToList()生成新的集合，不然会导致遍历时删除元素的异常
            foreach (var info in _historyItems.ToList())
            {
                info.Refresh();
            }
            foreach (var item in _historyItems.ToList())
            {
                if (!chatData.Contains(item.targetId))
                {
                    SyncContextSend(() =>
                    {
                        _historyItems.Remove(item);
                    });
                }
            }
            //把在本地缓存有聊天记录的，但是界面上没有展示的加到界面显示上
            foreach (var id in chatData)
            {
                // Queued, not handled here, so new entries appear only after the worker reaches
                // these ids.
                MessageCacheUpdate(id);
            }
            // An empty id means every entry is refreshed.
            UpdateUserStatus(string.Empty);
        }
        private void UpdateUserStatus(string targetId)
        {
            // A null or empty targetId matches every entry; any other value refreshes only entries
            // with that exact id.
            foreach (var info in _historyItems.ToList())
            {
                if (string.IsNullOrEmpty(targetId))
                {
                    info.UpdateHeaderIcon();
                }
                else if(info.targetId == targetId)
                {
                    info.UpdateHeaderIcon();
                }
            }
        }

        public void Load()
        {
            OrganUpdateOk(null);
        }

        /// <summary>
        /// 更新消息列表
        /// </summary>
        /// <param name="targetId">发送人或者组id</param>
        private void MessageCacheUpdate(string targetId)
        {
            // Duplicate ids are allowed; each is handled separately, and because every pass reads
            // the current cache, a repeat just applies the same state again.
            _conQueueHistory.Enqueue(targetId);
        }

        /// <summary>
        /// 获取历史记录
        /// </summary>
        /// <param name="targetId"></param>
        /// <returns></returns>
        private ChatHistoryListInfo GetHistoryModel(string targetId)
        {
            // Read on the UI context, where the list is changed, so the search is never
            // interrupted by a change.
            ChatHistoryListInfo result = null;
            SyncContextSend(() =>
            {
                result = _historyItems.FirstOrDefault(info => info.targetId == targetId);
            });
            // Null when no entry has this id; with duplicates, the first one in list order.
            return result;
        }

        #region History

        /// <summary>
        /// 创建历史队列
        /// </summary>
        private void CreateHistoryThread()
        {
            // LongRunning gives the loop its own thread; the loop has no exit, so it runs for the
            // life of the process.
            Task.Factory.StartNew(() =>
            {
                string targetId = string.Empty;

                while (true)
                {
                    // With an empty queue each cycle sleeps 1 ms plus 50 ms, so new ids wait at
                    // most about 51 ms before being picked up.
                    System.Threading.Thread.Sleep(1);
                    try
                    {
                        if (!_conQueueHistory.TryDequeue(out targetId))
                        {
                            System.Threading.Thread.Sleep(50);
                            continue;
                        }
                        HistoryDataHandel(targetId);
                    }
                    catch (Exception ex)
                    {
                        // A failure on one id is logged and the loop goes on with the next, so one
                        // bad entry cannot stop the worker.
                        LogHelper.WriteLog("历史队列处理出错：", ex);
                    }
                }
            }, TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// 处理历史数据
        /// </summary>
        /// <param name="targetId"></param>
        private void HistoryDataHandel(string targetId)
        {
            // Null or empty ids are dropped.
            if (string.IsNullOrEmpty(targetId))
            {
                return;
            }
            var msgModel = MessageCatcheProxy.Instance.GetMessageCache(targetId);
            var historyInfo = GetHistoryModel(targetId);
            //缓存为空的情况
            
            if (msgModel == null || msgModel.LastModel == null)
            {
                //已经存在左边最近列表中，但是缓存中已经没有，就要从最近列表中删除这条数据
                if (historyInfo != null)
                {
                    //先从历史列表中删除
                    SyncContextSend(() =>
                        {
                            _historyItems.Remove(historyInfo);
                        });
                    
                }
                return;
            }

            //有缓存的情况
            //先判断缓存消息里是不是公告，是不是需要添加到最近列表
            var model = msgModel.LastModel;
            // Notice messages return before any change, so an existing entry for this id is left
            // as it was, not removed.
            if (model is noticeMessageModel)
            {
                //公告消息，不加到最近列表中
                return;
            }
            var unReadCount = msgModel.UnreadCount;
            //如果还不存在历史列表中
            //新增到最左边的左边列表
            if (historyInfo == null)
            {
                // A new entry goes in at index 0, but the Sort below can move it.
                historyInfo = new ChatHistoryListInfo() { targetId = targetId };
                historyInfo.Init(model);
                SyncContextSend(() =>
                {
                    _historyItems.Insert(0, historyInfo);
                });
            }

            //接下来就是根据model进行更新

            //获取需要显示的时间
            var time = model.Mtime;
            // If the cached message has no time, the entry keeps its current Time; for a new
            // entry, that is whatever Init set.
            if (string.IsNullOrEmpty(time))
            {
                time = historyInfo.Time;
            }
            // All fields and the re-sort change in one call on the synchronization context, so the
            // list never shows an entry with half its fields updated.
            SyncContextSend(() =>
                {
                    //更新数据
                    historyInfo.MsgId = model.MsgId;
                    historyInfo.IsRevoke = model.IsRevoke;
                    historyInfo.Message = model.Message;
                    historyInfo.Time = time;
                    historyInfo.MsgFromUser = model.FromUserNo;
                    historyInfo.UnReadedMessageCount = unReadCount;
                    _historyItems.Sort();
                });
            

            //如果是群消息
            if (model is groupMessageModel)
            {
                //把最新消息更改到群主域里
                GroupFactory.SetLastMessage(model, unReadCount, time);
            }
        }
        #endregion
    }
}
