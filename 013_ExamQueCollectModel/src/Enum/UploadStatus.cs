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
        Have = 2,

        /// <summary>
        /// The names the upload code gives a file's state: not yet sent, sent.
        /// </summary>
        [Description("未上传")]
        UnUpload = Not,
        [Description("已上传")]
        UploadSuccess = Have,
        [Description("已上传")]
        Success = Have,

        /// <summary>
        /// 上传失败
        /// </summary>
        [Description("上传失败")]
        Error = 3
    }
}
