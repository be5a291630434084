namespace QuaneVan
{
    /// <summary>
    /// 文件上传常量
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// 分片最小大小（5M），小于该大小的文件整体上传
        /// </summary>
        public const long MinimumPartSize = 5 * 1024L * 1024L;

        /// <summary>
        /// 最多分片数
        /// </summary>
        public const long MaxParts = 10000;
    }
}
