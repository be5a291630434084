/*
 * Base for a background work queue. Subclasses enqueue items with StartOpreate, and a single
 * long-running task polls the queue, filters each item through CheckIsOpreate and hands it to
 * QueueOpreate. A shared counter caps how many items may be in progress at once. Because
 * QueueOpreate may only start asynchronous work, the counter is raised before the call, and
 * subclasses must call AddCount(-1) when that work finishes.
 */
using System;
using System.Collections.Concurrent;

using System.Threading.Tasks;
using System.Threading;
using System.Windows.Threading;

namespace WelriLix.mvc.proxys.FileProxy
{
    public class QueueProxy
    {
        /// <summary>
        /// 操作队列
        /// </summary>
        private ConcurrentQueue<object> queueObject = null;

        private object countLock = new object();

        /// <summary>
        /// 最大数量
        /// </summary>
        protected virtual int MaxCount { get; set; }

        /// <summary>
        /// 当前数量
        /// </summary>
        private int curCount = 0;

        private bool isCreate = false;

        protected QueueProxy()
        {
            MaxCount = 10;
            queueObject = new ConcurrentQueue<object>();
        }

        /// <summary>
        /// 开始工作
        /// </summary>
        /// <param name="obj"></param>
        protected void StartOpreate(object obj)
        {
            CreateThread();
            queueObject.Enqueue(obj);
        }

        /// <summary>
        /// 开启后台任务
        /// </summary>
        private void CreateThread()
        {
            if (isCreate)
            {
                return;
            }
            isCreate = true;
            // Started at most once for each instance through isCreate. The task loops forever and
            // is never restarted.
            Task.Factory.StartNew(StartThread, TaskCreationOptions.LongRunning);
        }

        /// <summary>
        /// 线程方法
        /// </summary>
        private void StartThread()
        {
            object obj = null;
            while (true)
            {
                Thread.Sleep(50);
                try
                {
                    // While MaxCount items (10 by default) are in progress, further items stay
                    // queued. For example, with 10 active downloads a new one waits until a
                    // completion handler lowers the count to 9.
                    if (curCount >= MaxCount)
                    {
                        continue;
                    }

                    //取数据
                    if (!queueObject.TryDequeue(out obj))
                    {
                        Thread.Sleep(500);
                        continue;
                    }
                    if (obj == null)
                    {
                        continue;
                    }

                    // A rejected item is dropped rather than requeued, so an item cancelled while
                    // waiting leaves the queue here.
                    if (!CheckIsOpreate(obj))
                    {
                        continue;
                    }

                    AddCount(1);
                    try
                    {
                        QueueOpreate(obj);
                    }
                    catch
                    {
                        // If QueueOpreate throws synchronously, the slot is given back before the
                        // exception reaches the outer catch. That catch only traces the exception,
                        // so the loop keeps running.
                        AddCount(-1);
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                }
            }
        }

        /// <summary>
        /// 增加数量
        /// </summary>
        /// <param name="count"></param>
        protected void AddCount(int count)
        {
            lock (countLock)
            {
                curCount += count;
            }
        }

        /// <summary>
        /// 队列操作对象
        /// </summary>
        /// <param name="obj"></param>
        protected virtual void QueueOpreate(object obj)
        {

        }

        /// <summary>
        /// 判断对象是否可以进行队列操作
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        protected virtual bool CheckIsOpreate(object obj)
        {
            return true;
        }
    }
}
