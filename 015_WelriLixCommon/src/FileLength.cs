namespace WelriLix.Common
{
    /// <summary>
    /// Byte limits: 2147483648 = 2 × 1024³, 10737418240 = 10 × 1024³, 31457280 = 30 × 1024².
    /// </summary>
    public class FileLength
    {
        /// <summary>
        /// 单个文件最大长度（单位：byte）,2G
        /// </summary>
        public const long SINGLEMAXSENDFILELENGTH = 2147483648;
        /// <summary>
        /// 10GB
        /// </summary>
        public const long MAXSENDFILELENGTH = 10737418240;
        /// <summary>
        /// 30M
        /// </summary>
        public const long SINGLEIMAGEMAXLENGTH = 31457280;
    }
}
