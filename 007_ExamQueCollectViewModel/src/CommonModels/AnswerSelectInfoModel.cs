/*
 * Holds one answer option's display name and checked state so a view can bind to them.
 */
using GalaSoft.MvvmLight;

namespace ExamQueCollect.ViewModel.CommonModels
{
    public class AnswerSelectInfoModel : ViewModelBase
    {
        private bool isChecked;
        public bool IsChecked
        {
            get
            {
                return isChecked;
            }

            set
            {
                // Set stores the value and raises PropertyChanged for IsChecked only when it
                // differs, so bound check boxes refresh.
                Set(ref isChecked, value);
            }
        }

        private string name;
        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                Set(ref name, value);
            }
        }
    }
}
