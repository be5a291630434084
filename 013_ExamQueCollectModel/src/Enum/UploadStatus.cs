using System;
using System.ComponentModel;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 上传状态
    /// </summary>
    public enum UploadStatus
    {
        /// <summary>
        /// 所有状态
        /// </summary>
        [Description("所有状态")]
        All = 0,

        /// <summary>
        /// 未上传
        /// </summary>
        [Description("未上传")]
        Not = 1,

        /// <summary>
        /// 已上传
        /// </summary>
        [Description("已上传")]
        Have = 2
    }
}
