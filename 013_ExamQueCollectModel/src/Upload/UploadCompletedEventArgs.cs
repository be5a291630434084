using System;

namespace ExamQueCollect.Model.Upload
{
    /// <summary>
    /// 上传已完成事件参数
    /// </summary>
    public class UploadCompletedEventArgs:EventArgs
    {
        /// <summary>
        /// 状态
        /// </summary>
        public UploadStatus Status { get; set; }

        /// <summary>
        /// 提示信息
        /// </summary>
        public string Hint { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 文件id
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 附带参数
        /// </summary>
        public object Argment { get; set; }
    }
}
