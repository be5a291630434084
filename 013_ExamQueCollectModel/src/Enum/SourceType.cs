using System;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 数据源
    /// </summary>
    public enum SourceType
    {
        /// <summary>本地数据</summary>
        Local = 0,

        /// <summary>云端数据</summary>
        Cloud = 1
    }
}
