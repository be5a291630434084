using System;
using WelriLix.PlainObject;
using WelriLix.Services.FileService;

namespace WelriLix.mvc.proxys.FileProxy
{
    /// <summary>
    /// State of one upload, keyed by Id in FileUploadProxy. FileId is filled only after a
    /// successful upload. HttpUpload is set while the upload runs and cleared when it completes.
    /// UploadSuccess runs once, on success, before the record is saved.
    /// </summary>
    public class UploadArg
    {

        public string Id { get; set; }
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
        /// 文件展示名
        /// </summary>
        public string ShowName { get; set; }

        /// <summary>
        /// 文件上传状态
        /// </summary>
        public WelriLix.PlainObject.Enum.FileUploadStatus FileUploadStatus { get; set; }

        /// <summary>
        /// http服务
        /// </summary>
        public FileUploadService HttpUpload { get; set; }

        /// <summary>
        /// 目标id好友或讨论组
        /// </summary>
        public string TargetId { get; set; }

        /// <summary>
        /// 上传时间
        /// </summary>
        public string UploadTime { get; set; }

        /// <summary>
        /// 上传成功事件
        /// </summary>
        public Action UploadSuccess { get; set; }
    }
}
