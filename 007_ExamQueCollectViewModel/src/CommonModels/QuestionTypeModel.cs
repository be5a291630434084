/*
 * Bindable entry pairing an id, name and QuestionType with a count; only Count tells bound views
 * it changed.
 */
using ExamQueCollect.Model.Enum;
using GalaSoft.MvvmLight;

namespace ExamQueCollect.ViewModel.CommonModels
{
    public class QuestionTypeModel : ViewModelBase
    {

        public int Id { get; set; }
        public string Name { get; set; }
        public QuestionType QuestionType { get; set; }
        private int count;
        public int Count
        {
            get { return count; }
            // Set raises PropertyChanged only when the new value differs.
            set { base.Set("Count",ref count, value); }
        }
    }
}
