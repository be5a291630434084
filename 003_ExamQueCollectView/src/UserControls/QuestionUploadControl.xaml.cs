/*
 * Code-behind for the question upload view; the constructor only loads the XAML, so all behavior
 * lives in the markup and its data context.
 */
using System.Windows.Controls;
using ExamQueCollect.Common.Log;
using ExamQueCollect.IService;
using ExamQueCollect.ViewModel.Common;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// 题目上传界面
    /// </summary>
    public partial class QuestionUploadControl
    {
        public QuestionUploadControl()
        {
            InitializeComponent();
        }
    }
}
