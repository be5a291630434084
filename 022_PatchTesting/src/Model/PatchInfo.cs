namespace PatchTesting.Model
{
    /// <summary>
    /// 可下载的补丁或运行库安装包
    /// </summary>
    public class PatchInfo
    {
        /// <summary>
        /// 显示的下载大小
        /// </summary>
        public string DownloadSize { get; set; }

        /// <summary>
        /// true 为 64 位系统的安装包，false 为 32 位
        /// </summary>
        public bool SystemType { get; set; }

        public string DownloadUrl { get; set; }

        public string FileName { get; set; }
    }
}
