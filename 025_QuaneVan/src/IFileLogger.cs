using System;

namespace QuaneVan
{
    /// <summary>
    /// 日志
    /// </summary>
    public interface IFileLogger
    {
        /// <summary>
        /// 日志输出
        /// </summary>
        Action<string> Logger { get; set; }
    }
}
