namespace WelriLix.Common
{
    /// <summary>
    /// Category codes are strings "0" to "4", separate from the PlainObject.Enum.FileType enum used
    /// in fileTypeList.
    /// </summary>
    public class FileType
    {
        /// <summary>
        /// 默认许黑白名单
        /// </summary>
        public const string DEFAULT = "0";
        /// <summary>
        /// 默认图片黑白名单
        /// </summary>
        public const string IMAGE = "1";
        /// <summary>
        /// 声音文件
        /// </summary>
        public const string AUDIO = "2";
        /// <summary>
        /// 视频文件
        /// </summary>
        public const string VIDEO = "3";
        /// <summary>
        /// office文件
        /// </summary>
        public const string OFFICE = "4";
    }
}
