using System.ComponentModel;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 试题上传状态，值即Question表QuestionStatus列。
    /// The callers use three sets of names; the extra names are aliases of these five values,
    /// which are the ones the list's status converters show.
    /// </summary>
    public enum QuestionUploadStatus
    {
        /// <summary>
        /// 未上传：新建、取消上传或修改后需要重新上传
        /// </summary>
        [Description("未上传")]
        Wait4Upload = 0,
        [Description("未上传")]
        未上传 = Wait4Upload,
        [Description("未上传")]
        None = Wait4Upload,
        [Description("未上传")]
        Modified = Wait4Upload,

        /// <summary>
        /// 等待上传：已排队
        /// </summary>
        [Description("等待上传")]
        Waiting = 1,

        /// <summary>
        /// 上传中：文件或试题正在上传（Completed：文件已传完，试题还在提交）
        /// </summary>
        [Description("上传中")]
        Upload = 2,
        [Description("上传中")]
        Uploading = Upload,
        [Description("上传中")]
        上传中 = Upload,
        [Description("上传中")]
        Completed = Upload,

        /// <summary>
        /// 上传成功
        /// </summary>
        [Description("上传成功")]
        UploadFinish = 3,
        [Description("上传成功")]
        Success = UploadFinish,
        [Description("上传成功")]
        UploadSuccess = UploadFinish,
        [Description("上传成功")]
        上传成功 = UploadFinish,

        /// <summary>
        /// 上传失败
        /// </summary>
        [Description("上传失败")]
        UploadFail = 4,
        [Description("上传失败")]
        Failure = UploadFail,
        [Description("上传失败")]
        UploadError = UploadFail,
        [Description("上传失败")]
        Error = UploadFail
    }
}
