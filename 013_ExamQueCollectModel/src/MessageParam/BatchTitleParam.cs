namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// 批量设置标题参数实体
    /// </summary>
    public class BatchTitleParam
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title { set; get; }
    }
}
