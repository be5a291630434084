using System;
using WelriLix.Services.FileService;

namespace WelriLix.mvc.proxys.FileProxy
{
    /// <summary>
    /// State of one download, keyed by Id in FileDownloadProxy. FileName is the local target path.
    /// HttpDownload is set only once the queue starts the download.
    /// </summary>
    public class DownloadArg
    {
        /// <summary>
        /// 文件显示名
        /// </summary>
        public string ShowName { get; set; }

        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName { get; set; }

     

        /// <summary>
        /// 文件fileId
        /// </summary>
        public string FileId { get; set; }

        /// <summary>
        /// 文件大小
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 目标id好友或讨论组
        /// </summary>
        public string TargetId { get; set; }

        /// <summary>
        /// 文件下载状态
        /// </summary>
        public WelriLix.PlainObject.Enum.FileDownloadStatus FileDownloadStatus { get; set; }

        /// <summary>
        /// http服务
        /// </summary>
        public FileDownloadService HttpDownload { get; set; }

       public string Id { get; set; }
    }
}
