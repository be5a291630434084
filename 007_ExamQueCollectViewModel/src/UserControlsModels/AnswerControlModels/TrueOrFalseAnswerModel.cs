/*
 * Holds a true-or-false answer as a nullable bool and converts between it and the stored answer
 * string in both directions with CommonHelper.TrueOrFalseConvert.
 */
using ExamQueCollect.Common.Common;
using ExamQueCollect.ViewModel.CommonModels;

namespace ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels {
    /// <summary>
    /// 判断题目-答案模型类
    /// </summary>
	  public class TrueOrFalseAnswerModel : CommonModelBase{
        #region 属性
        private bool? isTrueAnswer;
        public bool? IsTrueAnswer {
            get { return isTrueAnswer; }
            set { Set(() => IsTrueAnswer, ref isTrueAnswer, value); }
        }
        #endregion

        public void UpdateAnswer(string answer) {
            IsTrueAnswer = CommonHelper.TrueOrFalseConvert(answer);
        }

        public void ClearAnswer() {
            // Clearing runs a null string through the same conversion that a loaded answer goes
            // through.
            UpdateAnswer(null);
        }

        public string GetAnswer() {
            return CommonHelper.TrueOrFalseConvert(isTrueAnswer);
        }
    }
}
