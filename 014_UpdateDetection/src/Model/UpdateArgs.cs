using System;
using UpdateDetection.Enum;

namespace UpdateDetection.Model
{
    /// <summary>
    /// 更新检测结果
    /// </summary>
    public class UpdateArgs : EventArgs
    {
        public UpdateStatus Status { get; set; }

        /// <summary>
        /// 是否可以进入系统
        /// </summary>
        public bool IsRun { get; set; }

        /// <summary>
        /// 是否退出程序
        /// </summary>
        public bool IsExit { get; set; }

        /// <summary>
        /// 提示给用户的信息
        /// </summary>
        public string StatusMessage { get; set; }

        /// <summary>
        /// 记录日志的错误信息
        /// </summary>
        public string ErrorMessage { get; set; }
    }
}
