/*
 * Keeps the batch-entry text in one UTF-8 file named by CommonConst.UserMemoryFileName. Reads and
 * writes are serialised by a lock held per service instance.
 */
using System;
using System.IO;
using System.Text;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Extension;
using ExamQueCollect.IService;

namespace ExamQueCollect.Service
{
    /// <summary>
    /// 批量采集题干的自动保存（用户临时目录下的memoryTtile.txt）
    /// </summary>
    public class BatchMemoryService : IBatchMemoryService
    {
        private readonly object lockFile = new object();

        public string GetTitle()
        {
            lock (lockFile)
            {
                var fileName = CommonConst.UserMemoryFileName;
                // A missing file reads as an empty string.
                return File.Exists(fileName) ? File.ReadAllText(fileName, Encoding.UTF8) : string.Empty;
            }
        }

        public bool SaveTitle(string title)
        {
            lock (lockFile)
            {
                try
                {
                    // Null is saved as an empty file; any write error is logged and reported as
                    // false instead of being thrown.
                    File.WriteAllText(CommonConst.UserMemoryFileName, title ?? string.Empty, Encoding.UTF8);
                    return true;
                }
                catch (Exception ex)
                {
                    LogHelper.Error("保存批量题干失败", ex);
                    return false;
                }
            }
        }
    }
}
