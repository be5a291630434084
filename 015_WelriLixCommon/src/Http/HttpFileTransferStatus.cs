namespace WelriLix.Common.Http
{
    /// <summary>
    /// 上传状态枚举
    /// </summary>
    public enum UploadStatus:int
    {
        /// <summary>
        /// 上传失败
        /// </summary>
        IoException = 0x0,
        /// <summary>
        /// 文件读取错误
        /// </summary>
        FileNotExists = 0x1,
        /// <summary>
        /// 取消上传
        /// </summary>
        CancelUpload=0x2,
        /// <summary>
        /// 关闭上传,取消
        /// </summary>
        CloseCancelUpload = 0x3,
        /// <summary>
        /// 上传成功
        /// </summary>
        Success = 0x4,
        /// <summary>
        /// 上传失败，文件格式问题
        /// </summary>
        Fail = 0x5,
        /// <summary>
        /// 目标文件被其他发送方占用
        /// </summary>
        Occupy = 0x6,
    }
    /// <summary>
    /// 下载状态枚举
    /// </summary>
    public enum DownloadStatus : int
    {
        /// <summary>
        /// 文件下载异常
        /// </summary>
        IoException = 0x0,
        /// <summary>
        /// 获取的文件不存在
        /// </summary>
        FileNotExists=0x1,
        /// <summary>
        /// 用户主动取消下载
        /// </summary>
        CancelDownload = 0x2,
        /// <summary>
        /// 下载成功
        /// </summary>
        Success = 0x3,
        /// <summary>
        /// 暂时未知
        /// </summary>
        Fail = 0x4,
        /// <summary>
        /// 创建文件失败
        /// </summary>
        CreateFail=0x5,
    }

}
