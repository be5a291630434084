/*
 * Multiple-choice variant of the select-answer base that overrides SetAnswer to parse a stored
 * answer into option indexes and check those options.
 */
using System.Linq;
using ExamQueCollect.Common.Common;
using ExamQueCollect.Model.Common;
using ExamQueCollect.ViewModel.CommonModels;

namespace ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels {
    /// <summary>
    /// 多选题的答案模型
    /// 答案设置
    /// </summary>
	  public class MultiAnswerModel : SelectAnswerModelBase{
        protected override void Initialize() {
            base.Initialize();
        }

        protected override void SetAnswer(int count, string answer) {
            base.SetAnswer(count, answer);
            // Each of the first count pool options is checked exactly when its index is in this
            // list, so every other visible option is unchecked.
            var indexList = AnswerSelectHelper.GetMultiAnswerIndex(answer).ToList();
            for (int i = 0; i < count; i++) {
                answerSelectList[i].IsChecked = indexList.Contains(i);
            }
        }
    }
}
