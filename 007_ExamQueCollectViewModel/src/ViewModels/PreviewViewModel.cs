/*
 * Wraps one question model for preview and refreshes its child question items once in the
 * constructor, before the view binds to QuestionModel.
 */
using ExamQueCollect.ViewModel.CommonModels;
using GalaSoft.MvvmLight;

namespace ExamQueCollect.ViewModel.ViewModels
{
    /// <summary>
    /// 试题预览
    /// </summary>
    public class PreviewViewModel : ViewModelBase
    {
        public PreviewViewModel(QuestionInfoModel questionModel)
        {
            QuestionModel = questionModel;
            QuestionModel.UpdateChiledQuestionItems();
        }

        public QuestionInfoModel QuestionModel { get; private set; }
    }
}
