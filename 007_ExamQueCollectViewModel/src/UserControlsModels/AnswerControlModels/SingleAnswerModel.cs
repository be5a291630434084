/*
 * Single-choice variant of the select-answer base; SetAnswer parses the stored answer into one
 * index and checks only that option.
 */
using ExamQueCollect.Common.Common;
using ExamQueCollect.Model.Common;
using ExamQueCollect.ViewModel.CommonModels;

namespace ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels {
    /// <summary>
    /// 单选选择题模型类
    /// </summary>
	  public class SingleAnswerModel : SelectAnswerModelBase {
        protected override void Initialize() {
            base.Initialize();
        }

        protected override void SetAnswer(int count, string answer) {
            base.SetAnswer(count, answer);
            // If the index falls outside 0 to count-1, every visible option ends up unchecked.
            int index = AnswerSelectHelper.GetAnswerIndex(answer);
            for (int i = 0; i < count; i++) {
                answerSelectList[i].IsChecked = index == i;
            }
        }
    }
}
