using System;

namespace QuaneVan
{
    /// <summary>
    /// 文件服务器设置
    /// </summary>
    public interface IFileSetting
    {
        /// <summary>
        /// 上传进度
        /// </summary>
        Action<int, long> Progress { get; set; }

        /// <summary>
        /// 是否输出日志
        /// </summary>
        bool IsOutputLog { get; set; }
    }
}
