namespace QuaneVan.Models
{
    /// <summary>
    /// 上传文件不同的类型
    /// </summary>
    public enum UploadFileType
    {
        /// <summary>
        /// 普通文件
        /// </summary>
        Normal = 0,
        /// <summary>
        /// 视频文件
        /// </summary>
        Video = 1,
        /// <summary>
        /// 视频封面或头像
        /// </summary>
        Static = 2,
        /// <summary>
        /// 压缩文件
        /// </summary>
        Package = 3,
        /// <summary>
        /// 文本（会话）文件
        /// </summary>
        TXT = 4,
        /// <summary>
        /// 资源标签文件
        /// </summary>
        LabelFile = 5
    }
}
