namespace ExamQueCollect.Model.MessageParam
{
    /// <summary>
    /// 关闭主界面参数
    /// </summary>
    public class ClosingMainViewParam
    {
        /// <summary>
        /// 正在上传数量
        /// </summary>
        public int UploadingCount { get; set; }
    }
}
