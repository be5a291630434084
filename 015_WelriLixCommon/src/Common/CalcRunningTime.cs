/*
 * Times a block of code for logging: the constructor starts a stopwatch and logs the start with
 * the current thread id, and Dispose stops it and logs the elapsed seconds, so wrapping work in a
 * using block brackets it.
 */
using System;
using System.Diagnostics;

namespace WelriLix.Common.Common
{
    /// <summary>
    /// 计算运行时间存根，using一下即可.未处理多线程
    /// </summary>
    public class CalcRunningTime : IDisposable
    {
        private string _str;
        private Stopwatch _stop;

        public CalcRunningTime(string str)
        {
            _str = str;
            _stop = new Stopwatch();
            _stop.Start();
            LogHelper.WriteLog(string.Format("{0}:开始,threadId：{1}", str,
                System.Threading.Thread.CurrentThread.ManagedThreadId));
        }

        public void Dispose()
        {
            _stop.Stop();
            LogHelper.WriteLog(string.Format("{0}:{1}秒", _str, _stop.Elapsed.TotalSeconds));
        }
    }
}
