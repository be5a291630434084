/*
 * Holds a short-answer question's text, stored per question id through the base's SetQuestionTest,
 * together with how the question is answered: online or by attached file. UpdateAnswer and
 * ClearAnswer keep IsOnline and IsAttach opposite to each other, and GetAnswerState maps them back
 * to an AnswerState from IsAttach alone. IsChild only mirrors a flag passed in by the parent
 * model.
 */
using System;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.ViewModel.CommonModels;
using GalaSoft.MvvmLight;

namespace ExamQueCollect.ViewModel.UserControlsModels.AnswerControlModels {
    /// <summary>
    /// 简答题回答方式类型
    /// </summary>
	  public class ShortAnswerModel : QuestionTextInputViewModel{
        #region 属性

        /// <summary>
        /// Online answering is the default before any answer is loaded.
        /// </summary>
        private bool isOnline = true;
        private bool isAttach;
        private bool _isChild;

        public bool IsChild {
            get { return _isChild; }
            set { Set(() => IsChild, ref _isChild, value); }
        }

        /// <summary>
        /// 是否线上作答
        /// </summary>
        public bool IsOnline {
            get { return isOnline; }
            set {
                Set(() => IsOnline , ref isOnline, value);
            }
        }

        /// <summary>
        /// 是否文件作答
        /// </summary>
        public bool IsAttach {
            get { return isAttach; }
            set {
                Set(() => IsAttach, ref isAttach,value);
            }
        }
        #endregion 属性


        protected override void Initialize() {
            base.Initialize();
        }

        /// <summary>
        /// 更新答案
        /// </summary>
        /// <param name="questionId"></param>
        /// <param name="answer"></param>
        /// <param name="state"></param>
        public void UpdateAnswer(string questionId, string answer, AnswerState state) {
            // The text is stored before the state is checked, so it is kept even when an unknown
            // state throws below.
            SetQuestionTest(questionId, answer);
            switch (state) {
                case AnswerState.OffLine:
                    IsAttach = true;
                    IsOnline = false;
                    break;
                case AnswerState.Online:
                    IsOnline = true;
                    IsAttach = false;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        }

        public void UpdateChild(bool isChild) {
            IsChild = isChild;
        }

        /// <summary>
        /// Resets only the answering mode to online; the stored text is not touched here.
        /// </summary>
        public void ClearAnswer() {
            IsOnline = true;
            IsAttach = false;
        }

        /// <summary>
        /// After UpdateAnswer with OffLine, isAttach is true and OffLine is returned.
        /// </summary>
        public AnswerState GetAnswerState() {
            return isAttach ? AnswerState.OffLine : AnswerState.Online;
        }
    }
}
