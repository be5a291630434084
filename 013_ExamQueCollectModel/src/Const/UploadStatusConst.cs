namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Upload status filter labels. Not and Have repeat ExamQuestionStatusConst text, but that
    /// class also has an in-progress state, which this filter cannot select.
    /// </summary>
    public class UploadStatusConst
    {
        /// <summary>
        /// 未上传
        /// </summary>
        public const string Not="未上传";
        /// <summary>
        /// 已上传
        /// </summary>
        public const string Have="已上传";
        /// <summary>
        /// 所有
        /// </summary>
        public const string All="所有状态";
    }
}
