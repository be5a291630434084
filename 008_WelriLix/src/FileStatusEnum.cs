namespace WelriLix
{
    /// <summary>
    /// 文件记录状态（fileInfo.status 保存的值）
    /// </summary>
    public enum FileStatusEnum
    {
        /// <summary>
        /// 等待接收
        /// </summary>
        Prepare = 0,

        /// <summary>
        /// 接收中
        /// </summary>
        Downloading = 1,

        /// <summary>
        /// 接收取消
        /// </summary>
        Cancel = 2,

        /// <summary>
        /// 接收出错
        /// </summary>
        DownloadFailure = 6,

        /// <summary>
        /// 接收文件出错，创建文件失败
        /// </summary>
        DownloadSaveFileFailure = 7,

        /// <summary>
        /// 发送失败
        /// </summary>
        SendFailure = 10,

        /// <summary>
        /// 发送失败，文件被占用
        /// </summary>
        FileOccupied = 11,

        /// <summary>
        /// 发送取消
        /// </summary>
        AutoCancel = 12,

        /// <summary>
        /// 发送成功
        /// </summary>
        Success = 100,

        /// <summary>
        /// 接收成功
        /// </summary>
        Received = 101,
    }
}
