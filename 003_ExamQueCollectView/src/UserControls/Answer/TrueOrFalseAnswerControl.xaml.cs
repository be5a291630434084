/*
 * Code-behind for the true/false answer; its only handler copies a checked false option into the
 * bound model.
 */
using System.Windows;
using System.Windows.Controls;
using ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels;

namespace ExamQueCollect.View.UserControls.Answer
{
    /// <summary>
    /// TrueOrFalseAnswerControl.xaml 的交互逻辑（判断题答案：正确/错误）
    /// </summary>
    public partial class TrueOrFalseAnswerControl : UserControl
    {
        public TrueOrFalseAnswerControl()
        {
            InitializeComponent();
        }

        public void DisponseControl()
        {
        }

        private void FalseRadio_OnChecked(object sender, RoutedEventArgs e)
        {
            // Ignored when the radio's data context is null or is not a TrueOrFalseAnswerModel.
            var model = FalseRadio.DataContext as TrueOrFalseAnswerModel;
            if (model != null)
            {
                model.IsTrueAnswer = false;
            }
        }
    }
}
