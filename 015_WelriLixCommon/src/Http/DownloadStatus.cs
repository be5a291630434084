namespace WelriLix.Common.Http
{
    /// <summary>
    /// 文件下载状态
    /// </summary>
    public enum DownloadStatus
    {
        /// <summary>
        /// IO异常
        /// </summary>
        IoException = 0,
        /// <summary>
        /// 文件不存在
        /// </summary>
        FileNotExists = 1,
        /// <summary>
        /// 取消下载
        /// </summary>
        CancelDownload = 2,
        /// <summary>
        /// 下载成功
        /// </summary>
        Success = 3,
        /// <summary>
        /// 下载失败
        /// </summary>
        Fail = 4,
        /// <summary>
        /// 创建文件失败
        /// </summary>
        CreateFail = 5,
    }
}
