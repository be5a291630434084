namespace ExamQueCollect.Model.Const
{
    /// <summary>
    /// Per-question upload state labels. Uploading ends with an ellipsis, so a comparison against
    /// the plain word fails.
    /// </summary>
    internal class ExamQuestionStatusConst
    {
        /// <summary>
        /// 未上传
        /// </summary>
        public const string NotUpload="未上传";
        /// <summary>
        /// 上传中
        /// </summary>
        public const string Uploading="上传中...";
        /// <summary>
        /// 已上传
        /// </summary>
        public const string Uploaded="已上传";
    }
}
