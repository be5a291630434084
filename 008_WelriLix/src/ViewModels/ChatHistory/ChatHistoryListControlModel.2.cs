/*
 * Keeps a chat-history list with one entry per conversation, built from the message cache and kept
 * current by messenger notifications. Single target ids are queued and handled by a background
 * worker started in Initialize; Load and list notifications handle ids directly on the caller's
 * thread. All handling goes through HistoryDataHandel, which reads the cached last message and
 * adds, updates or removes the matching entry. Changes to the collection and lookups in it are
 * routed through SyncContextSend or SyncContextPost, while entry fields are set on whichever
 * thread runs the handler.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using AgsXmpp.protocol.extensions.revoke;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.Ui.Controls;
using WelriLix.ViewModels.Common;
using WelriLix.proxys;
using WelriLix.Common.Receive;
using WelriLix.PlainObject.Sqlite;

using System.Threading;
using System.Threading.Tasks;

namespace WelriLix.ViewModels.ChatHistory
{
    public class ChatHistoryListControlModel : CommonModelBase {
        private ICollectionView _filterView;
        private ObservableCollection<ChatHistoryListInfo> _historyItems;
        /// <summary>
        /// Target ids waiting for the background worker; MessageCacheUpdate(string) adds them and
        /// the loop in CreateHistoryThread drains them.
        /// </summary>
        private ConcurrentQueue<string> _conQueueHistory;
        /// <summary>
        /// Set by Load; until then list-form cache notifications are ignored, though queued single
        /// ids are still processed.
        /// </summary>
        private bool _isLoad;
        public ObservableCollection<ChatHistoryListInfo> HistoryItems
        {
            get { return _historyItems; }
            set
            {
                Set("HistoryItems", ref _historyItems, value);
            }
        }

        protected override void Initialize()
        {
            base.Initialize();
            _historyItems = new ObservableCollection<ChatHistoryListInfo>();
            _conQueueHistory = new ConcurrentQueue<string>();
            // The worker starts here, before Load, so ids queued early are handled as soon as they
            // arrive.
            CreateHistoryThread();

        }

        protected override void RegisterMessenger()
        {
            base.RegisterMessenger();
            Messenger.Default.Register<string>(this, MessengerTokenEnum.MessageCacheIdChanged, MessageCacheUpdate);
            Messenger.Default.Register<List<string>>(this, MessengerTokenEnum.MessageCacheIdChanged, MessageCacheUpdate);
            Messenger.Default.Register<string>(this, MessengerTokenEnum.UserInfoChanged, UserHeaderChanged);
            Messenger.Default.Register<State>(this, MessengerTokenEnum.UserStateHandler, UserStatusChanged);
            Messenger.Default.Register<string>(this, MessengerTokenEnum.GroupInfoChanged, ChangeSubject);
            Messenger.Default.Register<Revoke>(this, MessengerTokenEnum.ChatReceivedRevokeMsg, RevokeMessage);
            Messenger.Default.Register<string>(this, MessengerTokenEnum.OrgInitLoadOk, OrganUpdateOk);
        }

        private void FilterUnkownUser()
        {
            _filterView = CollectionViewSource.GetDefaultView(_historyItems);
            _filterView.Filter = o =>
            {
                var comment = o as ChatHistoryListInfo;
                if (comment == null)
                {
                    return false;
                }
                return comment.IsExists;
            };
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
        }
        private void RevokeMessage(Revoke revoke)
        {
            if (revoke == null)
            {
                return;
            }
            // The entry is refreshed only when the revoked message is the one it currently shows
            // as last; revoking an older message leaves the list unchanged.
            ChatHistoryListInfo historyModel = GetHistoryModel(revoke.ChatId);
            if (historyModel == null)
            {
                return;
            }
            if (historyModel.MsgId != revoke.MsgId)
            {
                return;
            }
            HistoryDataHandel(revoke.ChatId);
        }
        private void ChangeSubject(string targetId)
        {
            ChatHistoryListInfo historyModel = GetHistoryModel(targetId);
            if (historyModel == null)
            {
                return;
            }
            mvc.proxys.GroupInfoDir.GroupInfoModelBase group = GroupFactory.GetGroupModel(targetId);
            if (group == null)
            {
                return;
            }
            historyModel.UserName = group.NodeName;
        }

        private void UserStatusChanged(State state)
        {
            // When the current user turns busy every entry's icon is refreshed, because a null id
            // selects all entries in UpdateUserStatus; any other change refreshes only the entries
            // for that user.
            if (state.UserNo == UserProxy.Instance.CurrentUserNo && state.UserState == UserState.busy)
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

        private void OrganUpdateOk(string obj)
        {
            // Entries whose target id is no longer in the cache are dropped, and every cached id
            // is queued again so the worker rebuilds its entry.
            IEnumerable<string> msgIds = MessageCatcheProxy.Instance.GetAllHistoryMessage();
            foreach (var model in _historyItems.ToList())
            {
                model.Refresh();
            }
            foreach (var item in _historyItems.ToList())
            {
                if (!msgIds.Contains(item.targetId))
                {
                    SyncContextSend(() =>
                    {
                        _historyItems.Remove(item);
                    });

                }
            }
            foreach (string item in msgIds)
            {
                // This calls the string overload, so each id is queued rather than handled here.
                MessageCacheUpdate(item);
            }
            // An empty id makes UpdateUserStatus refresh the icon of every entry.
            UpdateUserStatus(string.Empty);
        }

        private void UpdateUserStatus(string targetId)
        {
            foreach (var historyItem in _historyItems.ToList())
            {
                // Null or empty means all entries; otherwise only entries whose targetId matches
                // exactly.
                if (string.IsNullOrEmpty(targetId))
                {
                    historyItem.UpdateHeaderIcon();
                }
                else
                {
                    if (historyItem.targetId == targetId)
                    {
                        historyItem.UpdateHeaderIcon();
                    }
                }
            }
        }

        public void Load()
        {
            _isLoad = true;
            IEnumerable<string> msgIds = MessageCatcheProxy.Instance.GetAllHistoryMessage();
            foreach (string item in msgIds)
            {
                // Sorting is skipped per item and done once after the loop; for 50 cached ids that
                // is one sort instead of 50.
                HistoryDataHandel(item,false);
            }
            _historyItems.Sort();
        }

        private void MessageCacheUpdate(List<string> ids)
        {
            if (!_isLoad)
            {
                return;
            }
            foreach (string item in ids)
            {
                HistoryDataHandel(item,false);
            }
            
            // Sorting is posted to the sync context after the batch rather than done after each
            // id.
            SyncContextPost(() =>
                {
                    _historyItems.Sort();
                });
            
        }
        private void MessageCacheUpdate(string targetId)
        {
            _conQueueHistory.Enqueue(targetId);
        }
        private ChatHistoryListInfo GetHistoryModel(string targetId)
        {
            ChatHistoryListInfo result = null;
            // The lookup runs through SyncContextSend, and the closure variable carries the match
            // back to the caller.
            SyncContextSend(() =>
            {
                result = _historyItems.FirstOrDefault(info => info.targetId == targetId);
            });
            return result;
        }
        private void CreateHistoryThread()
        {
            Task.Factory.StartNew(() =>
            {
                string id = string.Empty;
                while (true)
                {
                    // The 1 ms pause runs on every pass, and an empty queue adds 50 ms, so an idle
                    // worker checks about every 51 ms.
                    Thread.Sleep(1);
                    try
                    {
                        if (!_conQueueHistory.TryDequeue(out id))
                        {
                            Thread.Sleep(50);
                            continue;
                        }
                        // A failure for one id is logged and the loop goes on with the next one,
                        // so the worker keeps running.
                        HistoryDataHandel(id);
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog("历史队列处理出错：", ex);
                    }
                }
            }, TaskCreationOptions.LongRunning);

        }
       
        private void HistoryDataHandel(string targetId,bool isSort= true)
        {
            // Null or empty ids are ignored.
            if (string.IsNullOrEmpty(targetId))
            {
                return;
            }
            var cacheModel = MessageCatcheProxy.Instance.GetMessageCacheInfo(targetId);
            ChatHistoryListInfo historyInfo = GetHistoryModel(targetId);
            // A target with no cache or no last message loses its entry if it has one.
            if (cacheModel == null || cacheModel.LastModel == null)
            {
                if (historyInfo != null)
                {
                    SyncContextSend(() =>
                    {
                        _historyItems.Remove(historyInfo);
                    });

                }

            }
            else
            {
                IChatMessageModel lastModel = cacheModel.LastModel;
                // Notice messages return before anything is set, so the entry keeps its earlier
                // content, or no entry is created.
                if (lastModel is noticeMessageModel)
                {
                    return;
                }
                int unreadCount = cacheModel.UnreadCount;
                if (historyInfo == null)
                {
                    // The new entry is built off the sync context, then inserted at the top only
                    // if no entry for this target was added in the meantime, since the worker and
                    // Load or the list handler may handle the same id at once.
                    historyInfo = new ChatHistoryListInfo() {targetId = targetId };
                    historyInfo.Init(lastModel);

                    SyncContextSend(() =>
                        {
                            ChatHistoryListInfo existing = _historyItems.FirstOrDefault(info => info.targetId == targetId);
                            if (existing != null)
                            {
                                // The existing entry is used instead, so the fields set below go
                                // to the entry in the list and the new one is dropped.
                                historyInfo = existing;
                            }
                            else
                            {
                                _historyItems.Insert(0, historyInfo);
                            }
                        });
                }
                string time = lastModel.Mtime;
                // An empty message time keeps the time the entry already has, which for a new
                // entry is whatever Init set.
                if (string.IsNullOrEmpty(time))
                {
                    time = historyInfo.Time;
                }
                historyInfo.MsgId = lastModel.MsgId;
                historyInfo.IsRevoke = lastModel.IsRevoke;
                historyInfo.Message = lastModel.Message;
                historyInfo.Time = time;
                historyInfo.MsgFromUser = lastModel.FromUserNo;
                historyInfo.UnReadedMessageCount = unreadCount;
                // Load and the list handler pass false and sort once after their batch; the worker
                // and revoke paths sort here.
                if (isSort)
                {
                    SyncContextSend(() =>
                    {
                        _historyItems.Sort();
                    });

                }
                // Group messages also pass the last message, unread count and time to
                // GroupFactory.
                if (lastModel is groupMessageModel)
                {
                    GroupFactory.SetLastMessage(lastModel, unreadCount, time);
                }
            }
        }
    }
}
