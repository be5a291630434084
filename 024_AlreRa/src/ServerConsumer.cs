/*
 * Buffers message dictionaries and sends them to the server in batches from a long-running
 * background task that wakes once per interval. Each batch is serialized to JSON, gzipped,
 * Base64-encoded and sent. A failed batch is handed to FailDataHelper. After a successful flush,
 * stored failed data is dequeued back into the buffer so it goes out on the next cycle. _lock
 * guards the buffer, while _isFlushSuccess decides whether stored data is resent and what Close
 * does with leftovers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlreRa;
using System.Threading.Tasks;
using System.Threading;

namespace AlreRa
{
    internal class ServerConsumer : IConsumer
    {
        /// <summary>
        /// Interval in milliseconds, at least 5000; for example, an argument of 3 becomes 5
        /// seconds, stored as 5000.
        /// </summary>
        private readonly long _requestInterval;
        /// <summary>
        /// 缓存数据，用于按时间批量发送
        /// </summary>
        private object _lock = new object();
        private bool _isRun = false;
        private bool _isFlushSuccess = true;
        private List<Dictionary<string, object>> _list = new List<Dictionary<string, object>>();
        private FailDataHelper _failDataHelper;

        public ServerConsumer(long requestIntervalSecond)
        {
            if (requestIntervalSecond < 5)
                requestIntervalSecond = 5;
            _requestInterval = requestIntervalSecond * 1000;

            // Must be set before the loop starts, or RequestMessage would exit on its first check.
            _isRun = true;
            _failDataHelper = new FailDataHelper();
            _failDataHelper.StartSendFailMessage();
            StartSendThread();
        }

        #region ---发送数据---
        public void Send(Dictionary<string, object> message)
        {
            AddMessage(message);
        }

        public void AddMessage(params Dictionary<string, object>[] message)
        {
            lock (_lock)
            {
                _list.AddRange(message);
            }
        }
        /// <summary>
        /// 发送缓存的数据, 必须满足两个条件：1、缓存的数据不为空，2、本地存储发送失败的数据为空。满足这两个条件才可以发送，也是为了维持消息的发送顺序
        /// </summary>
        public void Flush()
        {
            // The buffer is swapped out under the lock, so serializing and the network call run
            // without holding it.
            IList<Dictionary<string, object>> list = GetAndClearCache();

            //有数据才发送
            if (list == null || !list.Any())
                return;

            string json = GarmeNixExtensions.JsonConvert(list);
            LogHelper.DebugMessage("提交采集的数据：\r\n" + json);
            string gzipData = json.GzipAndBase64();

            try
            {
                gzipData.SendToServer();
                // Read by the send loop and by Close to decide what happens next.
                _isFlushSuccess = true;
            }
            catch (Exception ex)
            {
                _isFlushSuccess = false;
                //保存导本地，继续发送
                _failDataHelper.AddFailData(list);
                LogHelper.Log(ex.ToString());
            }
        }
        #endregion

        #region ---缓存和关闭---
        private IList<Dictionary<string, object>> GetAndClearCache()
        {
            lock (_lock)
            {
                if (_list.Count > 0)
                {
                    // The buffer is copied before clearing, so messages added afterwards land in
                    // the next batch.
                    List<Dictionary<string, object>> tmp = _list.ToList();
                    _list.Clear();

                    return tmp;
                }
                // Null signals an empty buffer, and Flush returns early on it.
                return null;
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public void Close()
        {
            //终止请求队列，并发送剩余的数据
            _isRun = false;
            // After a failed flush, Close stores the leftovers instead of trying the server again.
            if (_isFlushSuccess)
            {
                Flush();
            }
            else
            {//发送不成功，保存到本地
                IList<Dictionary<string, object>> list = GetAndClearCache();
                _failDataHelper.AddFailData(list);
            }
            //停止发送本地错误数据，并保存到本地
            _failDataHelper.Close();
        }
        #endregion


        #region ---发送线程---
        private void StartSendThread()
        {
            var t1 = Task.Factory.StartNew(RequestMessage, TaskCreationOptions.LongRunning);
        }
        /// <summary>
        /// 请求队列
        /// </summary>
        private void RequestMessage()
        {
            //持续发送
            while (_isRun)
            {
                // The loop sleeps first, so the first flush happens one full interval after
                // construction.
                System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(_requestInterval));

                //默认发送缓存
                Flush();
                //发送本地数据： 必须满足两个条件 1、发送缓存数据成功。2、本地数据不为空
                if (_isFlushSuccess)
                {
                    // Dequeued data rejoins the buffer and is sent on the next cycle's Flush.
                    IEnumerable<Dictionary<string, object>> list = _failDataHelper.DequeueData();

                    if (list != null && list.Any())
                    {
                        AddMessage(list.ToArray());
                    }
                }
            }
        }
        #endregion



    }
}
