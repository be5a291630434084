/*
 * Drives a question title text input and owns an attachment model whose clear-title event is
 * rebroadcast through the default messenger. Initialize creates that attachment model, so it must
 * run before UpdateTitle or UpdateQuestionType.
 */
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using GalaSoft.MvvmLight.Messaging;

namespace ExamQueCollect.ViewModel.UserControlsModels
{
    public class TitleControlModel : QuestionTextInputViewModel
    {
        private AttachControlModel attachModel;
        private bool isChild;
        private string title;

        public bool IsChild
        {
            get { return isChild; }
            // Unlike AttachModel, this setter raises no change notification.
            set { isChild = value; }
        }

        public AttachControlModel AttachModel
        {
            get { return attachModel; }
            set { Set(() => AttachModel, ref attachModel, value); }
        }

        protected override void Initialize()
        {
            base.Initialize();
            attachModel = new AttachControlModel();
            attachModel.ClearQuestionTitle += AttachModelOnClearQuestionTitle;
        }


        private void AttachModelOnClearQuestionTitle(object sender, System.EventArgs eventArgs)
        {
            // Sends this input's TextInputId under the DeleteQuestionTitleHtml token.
            Messenger.Default.Send<string>(TextInputId, MessageTokenEnum.DeleteQuestionTitleHtml);
        }

        public void UpdateTitle(QuestionInfo questionInfo,bool isChild)
        {
            IsChild = isChild;
            // The cast throws InvalidCastException unless questionInfo is a ChildQuestion.
            SetQuestionTest(((ChildQuestion) questionInfo).Id, ((ChildQuestion) questionInfo).Title);
            // Attachments are taken from the base QuestionInfo but keyed by the child question's
            // Id.
            attachModel.UpdateAttach(((ChildQuestion) questionInfo).Id, questionInfo.AttachInfos);
            UpdateQuestionType(((ChildQuestion) questionInfo).QuestionType);
        }

        public void UpdateQuestionType(QuestionType questionType)
        {
            attachModel.UpdateQuestionType(questionType);
        }
    }
}
