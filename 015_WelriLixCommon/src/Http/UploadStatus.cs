namespace WelriLix.Common.Http
{
    /// <summary>
    /// 文件上传状态
    /// </summary>
    public enum UploadStatus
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
        /// 取消上传
        /// </summary>
        CancelUpload = 2,
        /// <summary>
        /// 取消上传后又取消
        /// </summary>
        CloseCancelUpload = 3,
        /// <summary>
        /// 上传成功
        /// </summary>
        Success = 4,
        /// <summary>
        /// 上传失败
        /// </summary>
        Fail = 5,
        /// <summary>
        /// 硬盘空间占满
        /// </summary>
        Occupy = 6,
    }
}
