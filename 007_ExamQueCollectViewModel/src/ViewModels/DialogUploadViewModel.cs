/*
 * Backs the prompt shown when some questions chosen for upload were uploaded before. It shows how
 * many are finished. Either command stores the user's choice in the shared
 * ShowUploadedQuestionParam and raises RequestClose, and the code that sent the param reads the
 * choice from it afterwards.
 */
using System.Linq;
using System.Windows.Input;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ExamQueCollect.ViewModel.ViewModels
{
    /// <summary>
    /// 上传前的提示：所选试题中有已上传过的，选择继续上传或跳过它们
    /// </summary>
    public class DialogUploadViewModel : ViewModelBase
    {
        private readonly ShowUploadedQuestionParam param;

        public DialogUploadViewModel(ShowUploadedQuestionParam param)
        {
            this.param = param;
            ContinueCommand = new RelayCommand(() => SetResult(UploadDialogResult.Continue));
            SkipCommand = new RelayCommand(() => SetResult(UploadDialogResult.Skip));
        }

        /// <summary>
        /// 已上传过的试题数量
        /// </summary>
        public int UploadedCount
        {
            // Counts only UploadFinish questions, and null QuestionInfos gives 0. For example,
            // three questions with two finished give 2.
            get { return param.QuestionInfos == null ? 0 : param.QuestionInfos.Count(m => m.QuestionStatus == QuestionUploadStatus.UploadFinish); }
        }

        public ICommand ContinueCommand { get; private set; }

        public ICommand SkipCommand { get; private set; }

        /// <summary>
        /// 选择后由视图关闭窗口
        /// </summary>
        public event System.EventHandler RequestClose;

        private void SetResult(UploadDialogResult result)
        {
            // The choice is stored before RequestClose so that it is already in the param when the
            // view closes.
            param.UploadDialogResult = result;
            RequestClose?.Invoke(this, System.EventArgs.Empty);
        }
    }
}
