/*
 * Code-behind for the single question title view; it only initializes its XAML-defined content and
 * adds no handlers or message registrations of its own.
 */
using ExamQueCollect.ViewModel.Common;
using System.Windows.Controls;
using ExamQueCollect.Common.Log;
using ExamQueCollect.Controls;
using ExamQueCollect.Extension;
using ExamQueCollect.IService;
using ExamQueCollect.Model;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.View.UserControls.QuestionInput;
using GalaSoft.MvvmLight.Messaging;
using System.Windows;
using System.Windows.Controls.Primitives;
using ExamQueCollect.Common;
using ExamQueCollect.ViewModel;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// 单个题目控件
    /// </summary>
    public partial class TitleControl
    {
        public TitleControl()
        {
            InitializeComponent();

        }

    }
}
