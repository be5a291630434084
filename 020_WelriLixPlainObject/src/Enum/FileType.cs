namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 文件类型
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// 默认
        /// </summary>
        Default = 0,
        /// <summary>
        /// 图片代开类型
        /// </summary>
        Image = 1,
        /// <summary>
        /// 音频打开类型
        /// </summary>
        Audio = 2,
        /// <summary>
        /// 视频打开类型
        /// </summary>
        Video = 3,
        /// <summary>
        /// Office文件类型
        /// </summary>
        Office = 4,
    }

    /// <summary>
    /// 文件上传状态
    /// </summary>
    public enum FileUploadStatus
    {
        /// <summary>
        /// 开始上传
        /// </summary>
        StartUpload = 0,
        /// <summary>
        /// 上传中
        /// </summary>
        Uploading = 1,
        /// <summary>
        /// 上传失败
        /// </summary>
        UploadFail = 2,
        /// <summary>
        /// 上传成功
        /// </summary>
        UploadSuccess = 3,
        /// <summary>
        /// 用户取消上传
        /// </summary>
        CancelUpload = 4,
        /// <summary>
        /// 大小超过限制
        /// </summary>
        SizeOutRange = 5
    }

    /// <summary>
    /// 文件使用范围
    /// </summary>
    public enum FileUserType
    {
        /// <summary>
        /// 个人P2P
        /// </summary>
        P2P = 1,
        /// <summary>
        /// 群组
        /// </summary>
        Group = 2,
        /// <summary>
        /// 群共享
        /// </summary>
        GroupShare = 3,
        /// <summary>
        /// 更新包
        /// </summary>
        UpdateBag = 4,
        /// <summary>
        /// 头授
        /// </summary>
        HeadIcon = 5
    }
}
