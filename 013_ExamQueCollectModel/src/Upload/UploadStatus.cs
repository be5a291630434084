namespace ExamQueCollect.Model.Upload
{
    /// <summary>
    /// 上传状态
    /// </summary>
    public enum UploadStatus
    {
        /// <summary>
        /// 流读写异常
        /// </summary>
        IoException = 0,

        /// <summary>
        /// 文件读取异常
        /// </summary>
        FileNotExists = 1,

        /// <summary>
        /// 取消上传
        /// </summary>
        CancelUpload = 2,

        /// <summary>
        /// 关闭窗口时取消上传
        /// </summary>
        CloseCancelUpload = 3,

        /// <summary>
        /// 成功
        /// </summary>
        Success = 4,

        /// <summary>
        /// 失败
        /// </summary>
        Fail = 5,

        /// <summary>
        /// 文件正在被别的进程使用
        /// </summary>
        Occupy = 6
    }
}
