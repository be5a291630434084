namespace WelriLix.core
{
    /// <summary>
    /// 用于“数据迁移”模块的转入。
    /// 
    /// 将上传和下载文件的添加放在两个单例类中，
    /// 以便能够在ChatPage的多个地方调用。
    /// </summary>
    public interface IUploadingAndDownloadingFile
    {
        /// <summary>
        /// 添加一个文件上传任务
        /// </summary>
        void AddUploading<T>(object o);
        /// <summary>
        /// 移除一个文件上传任务
        /// </summary>
        void RemoveUpload<T>(object o, object status);
        /// <summary>
        /// 添加一个文件下载任务
        /// </summary>
        void AddDownloading<T>(object o);
        /// <summary>
        /// 移除一个文件下载任务
        /// </summary>
        void RemoveDownload<T>(object o, object status);
    }
}
