namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 是否是子题 0：原题 1：子题
    /// </summary>
    public enum ChildType
    {
        Origin = 0,
        Child = 1
    }
}
