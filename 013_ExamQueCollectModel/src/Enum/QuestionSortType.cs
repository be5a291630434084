/*
 * Question ordering modes, stored as the values 0 and 1.
 */
namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 试题排序方式
    /// </summary>
    public enum QuestionSortType
    {
        Single = 0,
        Custom = 1
    }
}
