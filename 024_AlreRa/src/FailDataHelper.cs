/*
 * Buffers request payloads that failed to reach the server and retries them later from files.
 * AddFailData appends to an in-memory list under a lock. Once the list holds 100 or more entries,
 * it drains the list with DequeueData and writes the batch to the local cache directory as
 * gzip+Base64 JSON. StartSendFailMessage starts a background loop that wakes every minute while
 * _isRun is set and resends those files. Close clears the flag and flushes anything still buffered
 * to disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

namespace AlreRa
{
    /// <summary>
    /// 请求服务器失败的数据帮助类
    /// </summary>
    internal class FailDataHelper
    {
        private const int MaxCacheLength = 100;
        private const string CacheFileExtension = ".cache";
        /// <summary>
        /// 添加失败请求数据
        /// </summary>
        /// <param name="failData"></param>
        public void AddFailData(IEnumerable<Dictionary<string, object>> failData)
        {
            int count;
            lock (_lock)
            {
                _list.AddRange(failData);
                count = _list.Count;
            }
            // The count is taken inside the lock but the flush runs outside it, so DequeueData
            // takes everything added by then, including other threads' entries.
            if (count < MaxCacheLength) return;
            var list = DequeueData();
            SaveFailDataToFile(list);
        }
        private List<Dictionary<string, object>> _list = new List<Dictionary<string, object>>();
        private object _lock = new object();

        /// <summary>
        /// 出列并清空
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Dictionary<string, object>> DequeueData()
        {
            lock (_lock)
            {
                var tempList = _list.ToList();
                _list.Clear();
                return tempList;
            }
        }

        private void SaveFailDataToFile(IEnumerable<Dictionary<string, object>> list)
        {
            if (list == null || !list.Any()) return;
            try
            {
                var json = GarmeNixExtensions.JsonConvert(list);

                string guzipBase64 = GarmeNixExtensions.GzipAndBase64(json);

                string dir = GarmeNixExtensions.GetLocalDataCacheDir();
                Directory.CreateDirectory(dir);

                // The name is the current date as yyyyMMdd, an underscore, a GUID in N format and
                // .cache. The GUID keeps names unique so CreateNew does not hit an existing file,
                // and the extension is what SendFailMessage filters on.
                string fullFileName = Path.Combine(dir, string.Format("{0:yyyyMMdd}_{1:N}{2}", DateTime.Now, Guid.NewGuid(), CacheFileExtension));
                using (FileStream fs = new FileStream(fullFileName, FileMode.CreateNew, FileAccess.Write))
                {
                    using (StreamWriter sw = new StreamWriter(fs))
                    {
                        sw.WriteLine(guzipBase64);

                        LogHelper.DebugMessage("保存发送失败的数据：\r\n" + json);
                    }
                }
            }
            catch (Exception e)
            {
                // A failed save is only logged, and the batch is gone because it has already been
                // removed from _list.
                LogHelper.Log(string.Format("保存发送失败的数据失败：\r\n{0}", e));
            }
        }

        private bool _isRun = false;
        /// <summary>
        /// 开始执行重传机制
        /// </summary>
        public void StartSendFailMessage()
        {
            _isRun = true;
            Task.Factory.StartNew(SendFailMessage);
        }
        /// <summary>
        /// 关闭失败数据重传机制
        /// </summary>
        public void Close()
        {
            _isRun = false;
            var list = DequeueData();
            if (list.Any())
            {
                SaveFailDataToFile(list);
            }
        }
        /// <summary>
        /// 发送失败数据
        /// </summary>
        private void SendFailMessage()
        {
            string dir = GarmeNixExtensions.GetLocalDataCacheDir();
            while (_isRun)
            {
                // The sleep comes before the first scan, so nothing is resent in the first minute,
                // and after Close the loop still finishes its current sleep before it sees the
                // flag.
                Thread.Sleep(60000);

                if (!Directory.Exists(dir))
                {
                    continue;
                }

                foreach (var file in Directory.GetFiles(dir))
                {
                    if (!file.EndsWith(CacheFileExtension))
                    {
                        continue;
                    }
                    if (SendToServerFromFile(file))
                    {
                        // At most one file is delivered per cycle: a success ends the scan until
                        // the next minute, while a failure waits 100 ms and tries the next file.
                        break;
                    }
                    Thread.Sleep(MaxCacheLength);
                }
            }
        }

        private bool SendToServerFromFile(string fileName)
        {
            try
            {
                // FileShare.None makes the open fail if another handle holds the file; that lands
                // in the catch and returns false, leaving the file for a later cycle.
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        string jsonString = sr.ReadToEnd();
                        if (!string.IsNullOrEmpty(jsonString))
                        {
                            LogHelper.DebugMessage("发送失败的数据到服务器：\r\n" + jsonString);

                            // The file text is sent as written, trailing newline included; an
                            // empty file skips sending but is still deleted.
                            GarmeNixExtensions.SendToServer(jsonString);
                        }
                    }
                }

                File.Delete(fileName);

                return true;
            }
            catch (Exception ex)
            {
                LogHelper.Log(ex.ToString());
            }

            return false;
        }
    }
}
