/*
 * Keeps the main window's chat-history list in step with the message cache, group membership and
 * user status. HandNotification runs each notification on the history list's dispatcher. Status
 * and header changes go straight to the history proxy. Message and group events become
 * HistoryMessageModel entries in a concurrent queue. A long-running background task drains that
 * queue one entry at a time, and once the queue has stayed empty for more than a second it sorts
 * the collection on the UI thread. The _orgDataInitOk notification must come before any message
 * notification, because that is where the history proxy is fetched.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using WelriLix.core;
using WelriLix.Common;

namespace WelriLix.mediators
{
    using IChatMsg = PlainObject.Sqlite.IChatMessageModel;
    using GroupMsg = PlainObject.Sqlite.groupMessageModel;
    public class MainChatHistoryMediator : IMediator
    {
        /// <summary>
        /// Producer side is the dispatcher thread in HandNotification and UpdateGroupInfo; the only
        /// consumer is the loop started by CreateShowHistoryThread, so entries are applied in
        /// arrival order.
        /// </summary>
        ConcurrentQueue<HistoryMessageModel> queueHistory = new ConcurrentQueue<HistoryMessageModel>();
        /// <summary>
        /// Stays null until _orgDataInitOk is handled; the status branches check for that, but the
        /// queue handlers and Init use it unchecked.
        /// </summary>
        proxys.ChatHistoryProxy chatHistoryPx;
        proxys.MessageCatcheProxy catchepx;
        MainWindow1 mainWin;
        proxys.UserProxy userProxy;
        private core.IFacde _facde = null;

        private enum HistoryModeType { InCache, OutCache, Remove };
        /// <summary>
        /// One queued unit of work: what to do (Type), which message or target it concerns (Model),
        /// and for InCache the unread count to pass on.
        /// </summary>
        private class HistoryMessageModel
        {
            public HistoryModeType Type { get; set; }
            public IChatMsg Model { get; set; }
            /// <summary>
            /// Left at 0 by QueueMessage unless a caller supplies it; only the InCache path reads
            /// it.
            /// </summary>
            public int UpdateCount { get; set; } 
        }

        public MainChatHistoryMediator() : base()
        {
        }

        public MainChatHistoryMediator(MainWindow1 ui)
            : this()
        {
            mainWin = ui;
        }

        public IFacde facde
        {
            get
            {
                return _facde;
            }
            set
            {
                if (_facde == value) return;

                _facde = value;
            }
        }

        public string Key
        {
            get
            {
                return "MainChatHistoryMediator";
            }
        }

        /// <summary>
        /// This mediator owns no view; it borrows mainWin.historyList's dispatcher to run its
        /// handlers.
        /// </summary>
        public System.Windows.Threading.DispatcherObject GetViewUI()
        {
            return null;
        }

        public List<string> LstNotification()
        {
            return new List<string>()
            {   "_orgDataInitOk","_messageInCatche", "_messageOutCatche", "_groupChanged", "_orgDataUpdateOk", 
                "_userStatusChange", "UserHeaderChanged", "_writeHistoryMessage"
            };
        }

        public void HandNotification(core.INotification action)
        {
            // BeginInvoke queues the work and returns at once, so notifications are handled on the
            // UI thread in the order they were posted, not on the sender's thread.
            mainWin.historyList.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            switch (action.GetNotificationType())
                            {
                                case "_orgDataInitOk":
                                    // Fetches the history proxy by its type name from the facade;
                                    // the two others are singletons.
                                    chatHistoryPx = _facde.GetProxy(typeof(proxys.ChatHistoryProxy).Name) as proxys.ChatHistoryProxy;
                                    catchepx = proxys.MessageCatcheProxy.Instance;
                                    userProxy = proxys.UserProxy.Instance;
                                    break;
                                case "_orgDataUpdateOk":
                                    if (chatHistoryPx != null)
                                        UpdateGroupInfo();
                                    if (chatHistoryPx != null)
                                        chatHistoryPx.UpdateUserStatus();
                                    break;
                                case "UserHeaderChanged":
                                    // The body's string form is the user key whose header changed.
                                    var headerChanagedKey = action.GetBody().ToString();
                                    if (chatHistoryPx != null)
                                        chatHistoryPx.UpdateUserStatus(headerChanagedKey);
                                    break;
                                case "_userStatusChange":
                                    var data = action.GetBody() as Common.Receive.State;
                                    if (data != null && chatHistoryPx != null)
                                    {
                                        chatHistoryPx.UpdateUserStatus(data.UserNo);
                                    }

                                    break;
                                case "_messageInCatche":
                                    // Only a null body starts the cache load; each such
                                    // notification calls Init and starts another consumer task.
                                    if (action.GetBody() == null)
                                    {
                                        Init();
                                        CreateShowHistoryThread();
                                    }
                                    break;
                                case "_writeHistoryMessage":
                                    var data1 = action.GetBody() as proxys.WriteChatHistoryArgs;
                                    // Carries the notifying side's unread count into the queued
                                    // InCache entry.
                                    QueueMessage(HistoryModeType.InCache, data1.Model, data1.NotReadCount);
                                    break;
                                case "_messageOutCatche":
                                    QueueMessage(HistoryModeType.OutCache, action.GetBody() as IChatMsg);
                                    break;
                                case "_groupChanged":
                                    var data2 = action.GetBody() as proxys.GroupChangedArgs;
                                    // Only group removals (IsAdd false) produce work; added groups
                                    // are ignored here.
                                    if (data2 != null && !data2.IsAdd)
                                    {
                                        // A bare group message with only ToUserNo set identifies
                                        // the group for MessageRemove, which reads TargetId from
                                        // it.
                                        GroupMsg msg = new GroupMsg();
                                        msg.ToUserNo = data2.GroupName;
                                        QueueMessage(HistoryModeType.Remove, msg);
                                    }
                                    break;
                                default:
                                    break;
                            }
                        })
                    );
        }

        #region "Update History"

        void UpdateGroupInfo()
        {
            // Copies the history to a list first, then walks that copy while queuing removals.
            List<proxys.ChatHistoryListInfo> lstHistory = chatHistoryPx.GetHistory().ToList();
            foreach (var item in lstHistory)
            {
                if (item.Type == agsXMPP.protocol.client.MessageType.groupchat)
                {
                    // A group chat whose target is no longer found by GroupProxy is queued for
                    // removal; otherwise its displayed name is refreshed from the group node name.
                    proxys.GroupListInfo gInfo = proxys.GroupProxy.GetWhichGroupItem(item.targetId);
                    if (gInfo == null)
                    {
                        GroupMsg msg = new GroupMsg();
                        msg.ToUserNo = item.targetId;
                        QueueMessage(HistoryModeType.Remove, msg);
                    }
                    else
                    {
                        item.UserName = gInfo.nodeName;
                    }
                }
            }
        }

        private void CreateShowHistoryThread()
        {
            // LongRunning asks the scheduler for a dedicated thread, because this loop never
            // returns.
            System.Threading.Tasks.Task.Factory.StartNew(
                      new Action(() =>
                      {
                          bool isHaveMsg = false;
                          HistoryMessageModel histroyMsg = null;
                          System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
                          timer.Restart();
                          bool isSorted = false;
                          // The stopwatch only runs while the loop is idle-checking. After a batch
                          // of messages, isSorted is false; once the queue is empty and more than
                          // 1000 ms have built up since the last restart, one sort runs and the
                          // timer restarts. Example: messages processed at 0–300 ms, then idle
                          // checks every 50 ms; the first check past 1000 ms sorts, later idle
                          // checks skip sorting until new messages arrive.
                          while (true)
                          {
                              try
                              {
                                  isHaveMsg = queueHistory.TryDequeue(out histroyMsg);
                                  if (isHaveMsg)
                                  {
                                      isSorted = false;
                                      HistoryMessageHandel(histroyMsg);
                                      // A 1 ms pause between entries yields the thread between
                                      // queued items.
                                      System.Threading.Thread.Sleep(1);
                                  }
                                  else
                                  {
                                      // With nothing queued, the loop polls every 50 ms instead of
                                      // spinning.
                                      System.Threading.Thread.Sleep(50);
                                      timer.Stop();
                                      if (!isSorted && timer.ElapsedMilliseconds > 1000)
                                      {
                                          isSorted = true;
                                          // Invoke blocks this worker until SortCollection has
                                          // finished on the UI thread, so no queued entry is
                                          // applied mid-sort.
                                          System.Windows.Application.Current.Dispatcher.Invoke(new Action(SortCollection));
                                          timer.Restart();
                                      }
                                      else if (timer.ElapsedMilliseconds > 60000)
                                      {
                                          // While already sorted and idle, the count is reset
                                          // every 60 s; it only affects timing.
                                          timer.Restart();
                                      }
                                      else
                                          timer.Start();
                                  }
                              }
                              catch (Exception ex)
                              {
                                  // Any exception from a handler is logged and the loop carries on
                                  // with the next entry, so one bad entry does not stop history
                                  // updates.
                                  System.Threading.Thread.Sleep(10);
                                  LogHelper.WriteLog(GetType(), "线程处理历史消息失败：" + ex.ToString());
                              }
                          }

                      }), System.Threading.Tasks.TaskCreationOptions.LongRunning);
        }

        private void SortCollection()
        {
            chatHistoryPx.SortAndUpdateCollection();
        }

        /// <summary>
        /// Dispatches a dequeued entry to the proxy operation matching its Type; unknown types are
        /// dropped.
        /// </summary>
        private void HistoryMessageHandel(HistoryMessageModel history)
        {
            switch (history.Type)
            {
                case HistoryModeType.InCache:
                    MessageInCache(history.Model, history.UpdateCount);
                    break;
                case HistoryModeType.OutCache:
                    MessageOutCache(history.Model);
                    break;
                case HistoryModeType.Remove:
                    MessageRemove(history.Model);
                    break;
                default:
                    break;
            }
        }

        private void MessageInCache(IChatMsg model, int updateCount)
        {
            // A null model, for example from a body that was not an IChatMsg, is skipped rather
            // than queued work failing.
            if (model == null)
                return;
            chatHistoryPx.AddHistory(model, updateCount);
        }

        private void MessageOutCache(IChatMsg model)
        {
            if (model == null)
                return;
            chatHistoryPx.ClearHistory(model);
        }

        private void MessageRemove(IChatMsg model)
        {
            if (model == null)
                return;
            // Removes the history row first, then clears the cached messages for the same target
            // id.
            chatHistoryPx.RemoveHistory(model.TargetId);
            proxys.MessageCatcheProxy.Instance.ClearMessage(model.TargetId);
        }

        private void QueueMessage(HistoryModeType type, IChatMsg model, int UpdateCount = 0)
        {
            HistoryMessageModel msgModel = new HistoryMessageModel() { Model = model, Type = type, UpdateCount = UpdateCount };
            queueHistory.Enqueue(msgModel);
        }

        #region "Init"


        /// <summary>
        /// Rebuilds unread counts from the message cache. Every cached message for every history id
        /// is read, notice messages are dropped, and the rest are grouped by TargetId. Example:
        /// three cached chat messages for target "g1" give the history item and its group item an
        /// unread count of 3 and hasMessage true.
        /// </summary>
        public void Init()
        {
            List<IChatMsg> ls = proxys.MessageCatcheProxy.Instance.GetAllHistoryMessage().SelectMany(id => proxys.MessageCatcheProxy.Instance.GetMessageCache(id).ReadMessage()).ToList();
            ls.RemoveAll(m => m is PlainObject.Sqlite.noticeMessageModel);
            // Targets without a history item are skipped by the null check below.
            var history = ls.AsParallel().GroupBy(m => m.TargetId);
            foreach (var group in history)
            {
                proxys.ChatHistoryListInfo info = chatHistoryPx.GetHistoryChatItem(group.Key);
                if (info != null)
                {
                    // Counts over the filtered list ls, so notice messages never add to the unread
                    // count.
                    info.UnReadedMessageCount = ls.Count(m => m.TargetId == group.Key);
                    var grpItem = proxys.GroupProxy.GetWhichGroupItem(group.Key);
                    if (grpItem != null)
                    {
                        // The group node mirrors the history count so both views show the same
                        // number.
                        grpItem.UnReadedMessageCount = info.UnReadedMessageCount;
                        grpItem.hasMessage = info.UnReadedMessageCount > 0;
                    }
                }
            }
        }
        #endregion

        #endregion

    }
}
