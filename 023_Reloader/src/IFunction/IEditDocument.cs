using System.Collections.Generic;

namespace Reloader.IFunction
{
    /// <summary>
    /// Contract for document edit dialogs opened from MainForm; the caller reads IsSaveData after
    /// the dialog closes.
    /// </summary>
    internal interface IEditDocument
    {
        /// <summary>
        /// 显示对话框
        /// </summary>
        /// <returns></returns>
        System.Windows.Forms.DialogResult ShowDialog();

        /// <summary>
        /// 有无数据改动
        /// </summary>
        bool IsSaveData { get; }

        /// <summary>
        /// 被修改文档的LOM_ID
        /// </summary>
        List<string> IdList { get; set; }
        /// <summary>
        /// 父窗口
        /// </summary>
        MainForm ParentForm { get; set; }
    }
}
