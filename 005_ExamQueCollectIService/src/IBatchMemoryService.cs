namespace ExamQueCollect.IService
{
    /// <summary>
    /// Holds one batch title; SaveTitle reports success as a bool rather than throwing.
    /// </summary>
    public interface IBatchMemoryService
    {
        /// <summary>
        /// 获取标题
        /// </summary>
        string GetTitle();

        /// <summary>
        /// 保存标题
        /// </summary>
        bool SaveTitle(string title);
    }
}
