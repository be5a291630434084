using System;
using System.Threading;
using System.Threading.Tasks;
using Reloader.Model;

namespace Reloader.Common
{
    /// <summary>
    /// Asks the server for an upload's state every second and reports the bytes it holds; -1
    /// reports that the state could not be had, and ends the polling.
    /// </summary>
    public class UploadProgressHelper
    {
        private volatile bool _isStop = true;

        /// <summary>
        /// Each start gets its own number, so a poll loop of an earlier start ends.
        /// </summary>
        private int _generation;

        public int Interval { get; set; } = 1000;

        public event UploadProgressHandel UploadProgress;

        /// <summary>
        /// The state the server gave last.
        /// </summary>
        public UploadFileProcessInfo UploadFileProcessInfo { get; private set; }

        public void CalcUplaodProgress(string uploadKey)
        {
            int generation = Interlocked.Increment(ref _generation);
            _isStop = false;
            Task.Factory.StartNew(() =>
            {
                while (IsCurrent(generation))
                {
                    long uploadLength;
                    try
                    {
                        var info = ServiceV8Helper.GetUploadProcess(uploadKey);
                        UploadFileProcessInfo = info;
                        uploadLength = info.GetUploadFileLength();
                    }
                    catch (Exception ex)
                    {
                        LogHelper.Error("获取上传进度失败", ex);
                        uploadLength = -1;
                    }
                    if (!IsCurrent(generation))
                    {
                        return;
                    }
                    if (UploadProgress != null)
                    {
                        UploadProgress(this, uploadLength);
                    }
                    if (uploadLength == -1)
                    {
                        return;
                    }
                    Thread.Sleep(Interval);
                }
            }, TaskCreationOptions.LongRunning);
        }

        private bool IsCurrent(int generation)
        {
            return !_isStop && generation == _generation;
        }

        public void Stop()
        {
            _isStop = true;
        }

        public bool GetIsStop()
        {
            return _isStop;
        }
    }
}
