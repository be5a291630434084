using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;
using System.Windows;
using ExamQueCollect.Controls;
using ExamQueCollect.ViewModel.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.View.MyControls;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Model.SubjectProperties;
using ExamQueCollect.Service;
using ExamQueCollect.View.UserControls.Common;
using System.Windows.Controls.Primitives;


namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    ///     章节控件
    /// </summary>
    public partial class ChapterControl
    {
        public ChapterControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// ContentControl calls this during its own teardown. Nothing is held here to release.
        /// </summary>
        public void DisponseControl()
        {

        }


    }
}
