/*
 * Code-behind for the chapter batch view, which only builds its XAML-defined content in the
 * constructor; it registers no messages and has no handlers, so its behavior comes from the markup
 * and its data context.
 */
using GalaSoft.MvvmLight.Messaging;
using ExamQueCollect.IService;
using ExamQueCollect.ViewModel.Common;
using System.Windows.Controls;
using ExamQueCollect.Extension;
using System.Windows;
using ExamQueCollect.Model;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using System.Windows.Threading;
using ExamQueCollect.Common.Log;
using ExamQueCollect.ViewModel;
using System.Windows.Controls.Primitives;
using ExamQueCollect.Common;
using System.Collections.Concurrent;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// 章节批量控件
    /// </summary>
    public partial class ChapterBatchControl
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        public ChapterBatchControl()
        {
            InitializeComponent();

        }

    }
}
