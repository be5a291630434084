/*
 * Filter choices for the batch collection list; each Description holds the text shown for that
 * choice.
 */
using System.ComponentModel;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 批量采集列表按是否完成筛选
    /// </summary>
    public enum CompleteFilterType
    {
        [Description("全部")]
        All = 0,

        [Description("已完成")]
        Complete = 1,

        [Description("未完成")]
        NoComplete = 2
    }
}
