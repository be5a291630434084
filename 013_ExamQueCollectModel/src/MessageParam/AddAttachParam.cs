using System.Collections.Generic;

namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// 添加附件参数
    /// </summary>
    public class AddAttachParam
    {
        /// <summary>
        /// 是否为添加
        /// </summary>
        public bool IsAdd { get; set; }
        /// <summary>
        /// 附件路径
        /// </summary>
        public IEnumerable<string> FileNames { get; set; }
    }
}
