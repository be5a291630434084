namespace WelriLix.PlainObject.Enum
{
    /// <summary>
    /// 文件排序比较类型
    /// </summary>
    public enum ShareFileCompareType
    {
        /// <summary>
        /// 上传时间
        /// </summary>
        UploadTimeDown = 0,
        /// <summary>
        /// 上传时间
        /// </summary>
        UploadTimeUp = 1,
        /// <summary>
        /// 文件大小
        /// </summary>
        FileSizeUp = 2,
        /// <summary>
        /// 文件大小
        /// </summary>
        FileSizeDown = 3,
        /// <summary>
        /// 上传名称
        /// </summary>
        UploadNameUp = 4,
        /// <summary>
        /// 上传名称
        /// </summary>
        UploadNameDown = 5
    }
}
