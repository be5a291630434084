/*
 * Runs queued work items on a background task started by the first StartOpreate, holding items
 * back while curCount has reached MaxCount. The task polls the queue, asks CheckIsOpreate whether
 * an item should run, takes a slot with AddCount(1) and calls QueueOpreate. Subclasses must call
 * AddCount(-1) when that work finishes.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;

namespace WelriLix.mvc.proxys.FileProxy
{
    public class QueueProxy
    {
        private object countLock = new object();

        protected virtual int MaxCount { get; set; }
        private ConcurrentQueue<object> queueObject;
        private int curCount;
        private bool isCreate;

        protected QueueProxy()
        {
            MaxCount = 10;
            queueObject = new ConcurrentQueue<object>();
        }




        protected void StartOpreate(object obj)
        {
            CreateThread();
            queueObject.Enqueue(obj);
        }


        private void CreateThread()
        {
            if (isCreate)
                return;
            isCreate = true;
            Task.Factory.StartNew(StartThread, TaskCreationOptions.LongRunning);

        }

        private void StartThread()
        {
            object downloadArg = null;
            // The loop never exits; it waits 500 ms more on an empty queue. Example: with MaxCount
            // 10 and ten running, the eleventh item waits until a completion calls AddCount(-1).
            while (true)
            {
                Thread.Sleep(50);
                bool counted = false;
                try
                {
                    if (curCount >= MaxCount)
                        continue;
                    if (!queueObject.TryDequeue(out downloadArg))
                    {
                        Thread.Sleep(500);
                        continue;
                    }
                    if (downloadArg == null)
                        continue;
                    if (!CheckIsOpreate(downloadArg))
                        continue;
                    AddCount(1);
                    counted = true;

                    QueueOpreate(downloadArg);

                }
                catch (Exception)
                {
                    // A slot taken before QueueOpreate threw is returned, and the item is not
                    // retried.
                    if (counted)
                        AddCount(-1);
                }
            }
        }



        protected void AddCount(int count)
        {
            lock (countLock)
            {
                curCount += count;
            }

        }

        protected virtual void QueueOpreate(object obj)
        {

        }

        protected virtual bool CheckIsOpreate(object obj)
        {
            return true;
        }

    }
}
