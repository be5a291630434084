using System;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 数据需要上传的服务器类型
    /// </summary>
    public enum SourceServerType
    {
        /// <summary>在V8平台上传数据</summary>
        V8 = 0,

        /// <summary>在监管平台上传数据</summary>
        SMEsis = 1
    }
}
