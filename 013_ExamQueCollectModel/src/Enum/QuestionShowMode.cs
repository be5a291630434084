namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 批量采集试题显示方式
    /// </summary>
    public enum QuestionShowMode
    {
        List = 0
    }
}
