namespace WelriLix.PlainObject.MvcModel
{
    /// <summary>
    /// 群共享文件
    /// </summary>
    public class GroupFileModel
    {
        public string Id { get; set; }

        /// <summary>
        /// 文件服务器上的文件Id
        /// </summary>
        public string FileId { get; set; }

        public string FileName { get; set; }

        /// <summary>
        /// 文件大小（KB）
        /// </summary>
        public long FileSize { get; set; }

        /// <summary>
        /// 文件大小（字节）
        /// </summary>
        public long FileSizeByte { get; set; }

        public string FileType { get; set; }

        /// <summary>
        /// 所属群
        /// </summary>
        public string GroupNo { get; set; }

        /// <summary>
        /// 上传时间（1970年起的毫秒数）
        /// </summary>
        public long UploadTime { get; set; }

        /// <summary>
        /// 上传人账号
        /// </summary>
        public string UserNo { get; set; }

        /// <summary>
        /// 上传人名称
        /// </summary>
        public string UserName { get; set; }

        public int UseType { get; set; }
    }
}
