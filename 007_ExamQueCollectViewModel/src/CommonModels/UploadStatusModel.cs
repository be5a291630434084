/*
 * Bindable entry pairing an id, name and UploadStatus with a count; the other three are plain
 * properties without change notification.
 */
using ExamQueCollect.Model.Enum;
using GalaSoft.MvvmLight;

namespace ExamQueCollect.ViewModel.CommonModels
{
    public class UploadStatusModel : ViewModelBase
    {

        public int Id { get; set; }
        public string Name { get; set; }
        public UploadStatus UploadStatus { get; set; }
        private int count;
        public int Count
        {
            get { return count; }
            // The "Count" literal must match the property name, or bindings to Count are not
            // refreshed.
            set { base.Set("Count",ref count, value); }
        }
    }
}
