namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 文件下载状态
    /// </summary>
    public enum FileDownloadStatus
    {
        /// <summary>
        /// 未下载
        /// </summary>
        NotDownload = 0,
        /// <summary>
        /// 准备下载
        /// </summary>
        StartDownload = 1,
        /// <summary>
        /// 下载中
        /// </summary>
        Downloading = 2,
        /// <summary>
        /// 下载完成
        /// </summary>
        DownloadCompleted = 3,
        /// <summary>
        /// 下载失败
        /// </summary>
        DownloadFail = 4
    }
}
