/*
 * Maps one fileInfo row that records a transferred file: its file id, type, conversation key,
 * name, thumbnail URL, local path and transfer status. Every column is text, including size, width
 * and height, so callers must parse them before doing arithmetic.
 */
namespace WelriLix.PlainObject.Sqlite
{
    using System;

    /// <summary>
    /// 文件传输记录（fileInfo表）
    /// </summary>
    public class fileInfoModel
    {
        public Int32 id { get; set; }

        public String fileId { get; set; }

        public String fileType { get; set; }

        /// <summary>
        /// 会话对象ID
        /// </summary>
        public String key { get; set; }

        public String name { get; set; }

        public String size { get; set; }

        public String thumbUrl { get; set; }

        /// <summary>
        /// 本地路径
        /// </summary>
        public String sourceUrl { get; set; }

        public String width { get; set; }

        public String height { get; set; }

        /// <summary>
        /// 传输状态
        /// </summary>
        public String status { get; set; }

        /// <summary>
        /// yyyy-MM-dd HH:mm:ss
        /// </summary>
        public String mtime { get; set; }
    }
}
