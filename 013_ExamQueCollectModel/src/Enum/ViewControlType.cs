using System;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// Members have implicit values from declaration order; ChildQuestionView is 0 and therefore
    /// the default wherever this type is left unset.
    /// </summary>
    public enum ViewControlType
    {
        /// <summary>
        /// 子项的相关操作
        /// </summary>
        ChildQuestionView,

        /// <summary>
        /// 单项采集中的相关操作
        /// </summary>
        SingleQuestionControl,

        /// <summary>
        /// 主窗口
        /// </summary>
        MainView,

        /// <summary>
        /// 批量采集相关操作
        /// </summary>
        BatchCollect,

        /// <summary>
        /// The same views under the names other callers use.
        /// </summary>
        ChildList = ChildQuestionView,
        QuestionControl = SingleQuestionControl,
        Common = SingleQuestionControl,
        BatchControl = BatchCollect,
        批量采集页面用户控件 = BatchCollect,

        None,
        AllView,
        UploadView,
        DownloadView,
        DeleteView,
        EditMode,
        Question
    }
}
