/*
 * Code-behind that forwards question-type combo box changes to the view model's command.
 */
using System.Windows.Controls;
using ExamQueCollect.ViewModel.UserControlsModels;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// 题型选择（数据上下文：试题编辑视图模型，题型列表在ContentModel.ChapterModel）
    /// </summary>
    public partial class QuestionTypeControl : UserControl
    {
        public QuestionTypeControl()
        {
            InitializeComponent();
        }

        private void QuestionTypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = QuestionTypeComboBox.DataContext as ChapterControlModel;
            // Runs QuestionTypeChangedCommand with no parameter, only when the combo's data
            // context is a ChapterControlModel and the command can execute.
            if (model != null && model.QuestionTypeChangedCommand.CanExecute(null))
            {
                model.QuestionTypeChangedCommand.Execute(null);
            }
        }
    }
}
