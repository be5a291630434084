/*
 * Event data for one question's upload progress: file counts and byte sizes, both total and
 * uploaded, plus a map from file name to size.
 */
using System;
using System.Collections.Generic;

namespace ExamQueCollect.Model.Upload
{
    /// <summary>
    /// 上传进度事件参数
    /// </summary>
    public class QuestionUploadProgressEventArgs:EventArgs
    {
        public string QuestionId { get; set; }
        public int TotalFileCount { get; set; }
        public int UploadFileCount { get; set; }
        public long TotalFileSize { get; set; }
        public long UploadFileSize { get; set; }

        /// <summary>
        /// 文件名称和大小字典
        /// </summary>
        public Dictionary<string,long> FileUploadSize { get; set; }

        /// <summary>
        /// Leaves FileUploadSize null, so a caller must create the dictionary before adding
        /// entries.
        /// </summary>
        public QuestionUploadProgressEventArgs()
        { }
    }
}
