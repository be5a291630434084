/*
 * A WPF control for multi-answer questions. It forwards each answer-count change to its view
 * model's command, and on every panel resize it records whether the panel is taller than the count
 * combo box.
 */
using ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels;
using System.Windows;
using System.Windows.Controls;

namespace ExamQueCollect.View.UserControls.Answer
{
    /// <summary>
    /// MultiAnswerControl.xaml 的交互逻辑
    /// </summary>
    public partial class MultiAnswerControl : UserControl
    {
        public MultiAnswerControl()
        {
            InitializeComponent();
        }

        public void DisponseControl()
        {
            
        }

        private void DpnlPanel_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Tag holds a bool, true when the panel's height exceeds the combo box's, and it is
            // recomputed on every panel resize.
            CboCount.Tag = DpnlPanel.ActualHeight > CboCount.ActualHeight;
        }

        private void CboCount_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = CboCount.DataContext as SelectAnswerModelBase;
            if (model != null)
            {
                // The command runs with a null parameter, and the change is ignored when the combo
                // box's DataContext is not a SelectAnswerModelBase.
                model.AnswerCountChangedCommand.Execute(null);
            }
        }
    }
}
