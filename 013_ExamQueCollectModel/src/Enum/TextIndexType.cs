using System;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 文字序号类型
    /// </summary>
    public enum TextIndexType
    {
        /// <summary>
        /// 阿拉伯数字
        /// </summary>
        ArabicNumber=0,
        Arabia=ArabicNumber,

        /// <summary>
        /// 其他
        /// </summary>
        Other=1
    }
}
