/*
 * Code-behind for an answer control. It flags whether the count combo box fits inside its panel
 * and passes selection changes to the bound model's AnswerCountChangedCommand.
 */
using ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels;
using System.Windows;
using System.Windows.Controls;

namespace ExamQueCollect.View.UserControls.Answer
{
    /// <summary>
    /// SingleAnswerControl.xaml 的交互逻辑
    /// </summary>
    public partial class SingleAnswerControl : UserControl
    {
        public SingleAnswerControl()
        {
            InitializeComponent();
        }

        public void DisponseControl()
        {
        }

        private void DpnlPanel_OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Recomputed on every panel resize, Tag is true only while the panel is taller than
            // the combo box.
            CboCount.Tag = DpnlPanel.ActualHeight > CboCount.ActualHeight;
        }

        private void CboCount_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = CboCount.DataContext as SelectAnswerModelBase;
            if (model != null)
            {
                // A DataContext that is null or not a SelectAnswerModelBase is ignored. The
                // command always receives a null argument.
                model.AnswerCountChangedCommand.Execute(null);
            }
        }
    }
}
