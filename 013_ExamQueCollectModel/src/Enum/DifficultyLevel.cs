using System.ComponentModel;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 试题难度 0：低 1：中 2：高
    /// </summary>
    public enum DifficultyLevel
    {
        [Description("低")]
        Low = 0,

        [Description("中")]
        Medium = 1,

        [Description("高")]
        High = 2
    }
}
