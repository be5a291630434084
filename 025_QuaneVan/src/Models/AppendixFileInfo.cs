using System;
using System.Threading.Tasks;

namespace QuaneVan.Models
{
    /// <summary>
    /// 附件 
    /// </summary>
    public class AppendixFileInfo
    {
        /// <summary>
        /// 附件类型
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// 附件文件路径函数
        /// </summary>
        public Func<Task<string>> GetFilePath { get; set; }
    }
}
