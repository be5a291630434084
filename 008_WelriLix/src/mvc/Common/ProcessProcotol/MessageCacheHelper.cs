/*
 * Feeds queued MessageCacheInfo items to a background worker that loads their history one at a
 * time. AddCache and the worker share a queue guarded by _lock. StartCache launches a loop that
 * polls about every 50 ms, or 150 ms when the queue is empty, and calls ReadHistoryMessage(25) on
 * each item. ClearCache cancels the current worker and empties the queue, so StartCache must be
 * called again to resume.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WelriLix.Common;
using WelriLix.proxys;

namespace WelriLix.mvc.Common.ProcessProcotol
{
    /// <summary>
    /// 消息缓存加载辅助类
    /// </summary>
    public class MessageCacheHelper
    {
        Queue<MessageCacheInfo> _queueCache = new Queue<MessageCacheInfo>();
        object _lock = new object();

        /// <summary>
        /// 清空消息队列
        /// </summary>
        public void ClearCache()
        {
            //停止缓存线程
            _cacheToken?.Cancel();

            // Locked so clearing cannot interleave with AddCache or the worker's Dequeue.
            lock (_lock)
            {
                _queueCache.Clear();
            }
        }

        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="info"></param>
        public void AddCache(MessageCacheInfo info)
        {
            lock (_lock)
            {
                _queueCache.Enqueue(info);
            }
        }

        /// <summary>
        /// Replaced on each StartCache, so ClearCache cancels only the most recent worker.
        /// </summary>
        CancellationTokenSource _cacheToken;

        MessageCacheInfo Dequeue()
        {
            lock (_lock)
            {
                // Returns null instead of throwing on an empty queue; the worker treats null as
                // idle.
                if (_queueCache.Count > 0)
                {
                    return _queueCache.Dequeue();
                }
                else
                {
                    return null;
                }
            }
        }

        public void StartCache()
        {
            _cacheToken = new CancellationTokenSource();

            // The worker gets its own source, so it keeps checking the right token even after a
            // later StartCache replaces the field.
            var token = _cacheToken;

            // LongRunning asks for a dedicated thread, since this loop sleeps and only ends when
            // cancelled.
            Task.Factory.StartNew(() => StartCacheThread(token), TaskCreationOptions.LongRunning);
        }

        void StartCacheThread(CancellationTokenSource cacheToken)
        {

            MessageCacheInfo info = null;

            while (true)
            {
                //终止线程
                if (cacheToken.IsCancellationRequested)
                {
                    return;
                }

                Thread.Sleep(50);

                info = Dequeue();

                if (info == null)
                {
                    Thread.Sleep(100);
                    continue;
                }

                // Runs outside the lock, so AddCache is not blocked while history loads.
                // Cancellation is only checked between items.
                info.ReadHistoryMessage(25);
            }

        }
    }
}
