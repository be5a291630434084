/*
 * Two states, with values 0 and 1, each given a label through DescriptionAttribute.
 */
using System.ComponentModel;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 学生答案要求状态 0：在线作答+附件  1：在线作答
    /// </summary>
    public enum AnswerState
    {
        [Description("在线作答+附件")]
        OffLine = 0,

        [Description("在线作答")]
        Online = 1
    }
}
