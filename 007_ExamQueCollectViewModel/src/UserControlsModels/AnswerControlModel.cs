/*
 * Holds one answer sub-model per question type and routes a question's stored answer to the
 * sub-model that matches its type. UpdateAnswer records the type and id, fills the matching
 * sub-model, then calls ClearAnswer to reset every other sub-model, so only one holds content. The
 * sub-models are created once in Initialize and reused for every question, so their state carries
 * over between UpdateAnswer calls until it is cleared or overwritten. ChangeQuestionType only
 * switches the current type and leaves all sub-model contents as they are.
 */
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.ViewModel.CommonModels;
using ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels;

namespace ExamQueCollect.ViewModel.UserControlsModels {
	  public class AnswerControlModel : CommonModelBase {
        #region 私有成员
        private QuestionType questionType;
        /// <summary>
        /// Id of the question last passed to UpdateAnswer; the fill-blank model keys its text by
        /// this id, including when clearing.
        /// </summary>
        private string questionId;
        #endregion

        #region 属性
        /// <summary>
        /// 当前的答案类型
        /// </summary>
        public QuestionType QuestionType {
            get { return questionType; }
            set { Set(() => QuestionType, ref questionType, value); }
        }

        private FillBlankAnswerModel fillBlankAnswerModel;
        /// <summary>
        /// 获取填空题答案模型
        /// </summary>
        public FillBlankAnswerModel FillBlankAnswerModel {
            get { return fillBlankAnswerModel; }
            set { Set(() => FillBlankAnswerModel, ref fillBlankAnswerModel, value); }
        }

        private MultiAnswerModel multiAnswerModel;
        /// <summary>
        /// 获取多选题答案模型
        /// </summary>
        public MultiAnswerModel MultiAnswerModel {
            get { return multiAnswerModel; }
            set { Set(() => MultiAnswerModel, ref multiAnswerModel, value); }
        }

        private ShortAnswerModel shortAnswerModel;
        /// <summary>
        /// 获取简答题答案模型
        /// </summary>
        public ShortAnswerModel ShortAnswerModel {
            get { return shortAnswerModel; }
            set { Set(() => ShortAnswerModel, ref shortAnswerModel, value); }
        }

        private SingleAnswerModel singleAnswerModel;
        /// <summary>
        /// 获取单选题的答案模型
        /// </summary>
        public SingleAnswerModel SingleAnswerModel {
            get { return singleAnswerModel; }
            set { Set(() => SingleAnswerModel, ref singleAnswerModel, value); }
        }

        private TrueOrFalseAnswerModel trueOrFalseAnswerModel;
        /// <summary>
        /// 获取是非题的答案模型
        /// </summary>
        public TrueOrFalseAnswerModel TrueOrFalseAnswerModel {
            get { return trueOrFalseAnswerModel; }
            set { Set(() => TrueOrFalseAnswerModel, ref trueOrFalseAnswerModel, value); }
        }
        #endregion

        #region 重载事件
        protected override void Initialize() {
            base.Initialize();

            // Assigned to the backing fields directly, so no property-changed notification is
            // raised for these initial instances.
            fillBlankAnswerModel = new FillBlankAnswerModel();
            multiAnswerModel = new MultiAnswerModel();
            shortAnswerModel = new ShortAnswerModel();
            singleAnswerModel = new SingleAnswerModel();
            trueOrFalseAnswerModel = new TrueOrFalseAnswerModel();
        }
        #endregion

        /// <summary>
        /// 更新答案详情
        /// </summary>
        /// <param name="info"></param>
        /// <param name="isEdit"></param>
        /// <param name="isChild"></param>
        public void UpdateAnswer(QuestionInfo info, bool isEdit, bool isChild) {
            // The setter also stores the field questionType, which the switch below reads.
            QuestionType = info.QuestionType;
            // Must be stored before ClearAnswer runs, because clearing the fill-blank model uses
            // this id.
            questionId = info.Id;
            // The child flag is passed to the short-answer model whatever the question type.
            shortAnswerModel.UpdateChild(isChild);
            switch (questionType) {
                case QuestionType.TrueOrFalse:
                    trueOrFalseAnswerModel.UpdateAnswer(info.Answer);
                    break;
                case QuestionType.FillBlank:
                    fillBlankAnswerModel.UpdateAnswer(questionId, info.Answer);
                    break;
                case QuestionType.Multi:
                    multiAnswerModel.UpdateAnswer(info.OptionNumber, info.Answer);
                    break;
                case QuestionType.Single:
                    singleAnswerModel.UpdateAnswer(info.OptionNumber, info.Answer);
                    break;
                case QuestionType.ShortAnswer:
                    shortAnswerModel.UpdateAnswer(questionId,
                                                  info.Answer,
                                                  info.AnswerState);
                    break;
                // Types with no case fill nothing, and ClearAnswer below still resets all five
                // sub-models for them.
                default:
                    break;
            }
            // Resets every sub-model except the one just filled; for a Single question, the
            // fill-blank, multi, short-answer and true-or-false models are cleared.
            ClearAnswer(questionType);
        }

        /// <summary>
        /// 清除答案
        /// </summary>
        /// <param name="type"></param>
        public void ClearAnswer(QuestionType type) {
            // Each check skips only the model of the given type, so a type that matches none of
            // them clears all five.
            if (type != QuestionType.FillBlank) {
                this.fillBlankAnswerModel.ClearAnswer(questionId);
            }
            if (type != QuestionType.Multi) {
                this.multiAnswerModel.ClearAnswer();
            }
            if (type != QuestionType.ShortAnswer) {
                this.shortAnswerModel.ClearAnswer();
            }
            if (type != QuestionType.Single) {
                this.singleAnswerModel.ClearAnswer();
            }
            if (type != QuestionType.TrueOrFalse) {
                this.trueOrFalseAnswerModel.ClearAnswer();
            }
        }

        /// <summary>
        /// 类型改变
        /// </summary>
        /// <param name="type"></param>
        public void ChangeQuestionType(QuestionType type) {
            // Only the property changes; the sub-models keep whatever answers they hold.
            QuestionType = type;
        }
    }
}
