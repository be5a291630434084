/*
 * Code-behind for the chapter view, which forwards question type combo box changes to its view
 * model command; its DisponseControl method has an empty body.
 */
using GalaSoft.MvvmLight.Messaging;
using System.Windows.Controls;
using System.Windows;
using ExamQueCollect.Controls;
using ExamQueCollect.ViewModel.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.Common.Log;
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

        public void DisponseControl()
        {

        }

        private void QuestionTypeComboBox_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs QuestionTypeChangedCommand with no parameter; when DataContext is not a
            // ChapterControlModel, the change is ignored.
            var model = DataContext as ExamQueCollect.ViewModel.UserControlsModels.ChapterControlModel;
            if (model != null)
            {
                model.QuestionTypeChangedCommand.Execute(null);
            }
        }


    }
}
