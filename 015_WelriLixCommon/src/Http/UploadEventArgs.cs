/*
 * Event payloads for HttpUploadHelper: completion carries the status, the server reply or
 * exception text, and the file's identity; progress carries raw byte counts plus ready-formatted
 * strings, rebuilt each second. HttpUploadHelper never sets Key on either.
 */
using System;

namespace WelriLix.Common.Http
{
    /// <summary>
    /// 上传完成事件参数
    /// </summary>
    public class UploadCompletedEventArgs : EventArgs
    {
        public string FileId { get; set; }

        public UploadStatus Status { get; set; }

        /// <summary>
        /// 提示信息（服务器返回或异常）
        /// </summary>
        public string Hint { get; set; }

        public string FileName { get; set; }

        public long FileSize { get; set; }

        /// <summary>
        /// 调用方带入的标识
        /// </summary>
        public string Key { get; set; }
    }

    /// <summary>
    /// 上传进度事件参数
    /// </summary>
    public class UploadProgressEventArgs : EventArgs
    {
        public string FileId { get; set; }

        public string Key { get; set; }

        public long FileSize { get; set; }

        public string FileSizeStr { get; set; }

        /// <summary>
        /// Counts file bytes only; the multipart head and tail are not included.
        /// </summary>
        public long UploadSize { get; set; }

        public string UploadSizeStr { get; set; }

        /// <summary>
        /// Integer from 0 to 100, truncated, e.g. 99.9% shows 99.
        /// </summary>
        public int UploadPercent { get; set; }

        public string UploadSpeed { get; set; }

        /// <summary>
        /// 剩余时间，如 "00:01:20"
        /// </summary>
        public string RemainTimeStr { get; set; }
    }
}
