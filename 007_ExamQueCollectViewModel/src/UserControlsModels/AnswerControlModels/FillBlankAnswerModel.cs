/*
 * Stores fill-blank answer text per question id through the base's SetQuestionTest; clearing
 * writes an empty string for that id.
 */
namespace ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels {
	 public class FillBlankAnswerModel : QuestionTextInputViewModel {
        public void UpdateAnswer(string questionId, string answer) {
            SetQuestionTest(questionId, answer);
        }
        public void ClearAnswer(string questionId) {
            SetQuestionTest(questionId, string.Empty);
        }
    }
}
