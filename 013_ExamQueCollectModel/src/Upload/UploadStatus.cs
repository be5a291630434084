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
        Occupy = 6,

        /// <summary>
        /// The same states under the names the upload helpers use.
        /// </summary>
        Exception = IoException,
        FileNotFound = FileNotExists,
        Cancel = CancelUpload,
        UploadCancel = CancelUpload,
        CloseCancel = CloseCancelUpload,
        UploadSuccess = Success,
        Error = Fail,
        UploadError = Fail,
        OpenFileError = Occupy,

        /// <summary>
        /// 上传地址或文件路径错误
        /// </summary>
        UploadUrlError = 7,

        /// <summary>
        /// 服务器无法连接
        /// </summary>
        UploadNoServer = 8,

        /// <summary>
        /// 上传结果解析失败
        /// </summary>
        UploadAnalysisError = 9,

        /// <summary>
        /// 文件大小无效
        /// </summary>
        UploadInvalidSize = 10,

        /// <summary>
        /// 上传超时
        /// </summary>
        UploadTimeout = 11,

        /// <summary>
        /// 等待上传
        /// </summary>
        Waiting = 12,

        /// <summary>
        /// 上传中
        /// </summary>
        Uploading = 13,

        /// <summary>
        /// 解析数据中
        /// </summary>
        DataAnalysis = 14,

        /// <summary>
        /// 暂停
        /// </summary>
        Suspend = 15
    }
}
