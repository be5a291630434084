/*
 * Event data for one file's upload progress. Each size and time comes both as a raw long and as a
 * ready-formatted string, alongside a percentage, a speed string and an untyped argument.
 */
using System;

namespace ExamQueCollect.Model.Upload
{
    public class UploadProgressEventArgs:EventArgs
    {
        public string FileId { get; set; }
        public long FileSize { get; set; }
        public string FileSizeStr { get; set; }
        public long UploadSize { get; set; }
        public string UploadSizeStr { get; set; }
        public int UploadPercent { get; set; }
        public string UploadSpeed { get; set; }
        public long UploadTime { get; set; }
        public string UploadTimeStr { get; set; }
        public long TotalTime { get; set; }
        public string TotalTimeStr { get; set; }
        public long RemainTime { get; set; }
        public string RemainTimeStr { get; set; }
        public object Argment { get; set; }

        /// <summary>
        /// Sets nothing, so strings and Argment start null and numbers start at zero.
        /// </summary>
        public UploadProgressEventArgs()
        {

        }
    }
}
