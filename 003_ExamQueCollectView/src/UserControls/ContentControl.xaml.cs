/*
 * Code-behind for one question's content view, which re-lays out its grid rows when the question
 * type changes. A QuestionTypeChanged message is applied only when its QuestionId equals this
 * control's Tag as a string, so many instances can share the messenger and each reacts only to its
 * own question. DisponseControl unregisters the control and passes the call down to its analysis,
 * answer, title and chapter child controls.
 */
using ExamQueCollect.ViewModel.Common;
using System.Windows;
using System.Windows.Controls;
using ExamQueCollect.ViewModel;
using GalaSoft.MvvmLight.Messaging;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// ContentControl.xaml 的交互逻辑
    /// </summary>
    public partial class ContentControl
    {
        public ContentControl()
        {
            InitializeComponent();
            Messenger.Default.Register<QuestionTypeChangedParam>(this, MessageTokenEnum.QuestionTypeChanged,
                QuestionTypeChanged);
        }


        /// <summary>
        /// 題目類型改變
        /// </summary>
        /// <param name="param"></param>
        private void QuestionTypeChanged(QuestionTypeChangedParam param)
        {
            // A null Tag means the control is tied to no question, so it ignores every type
            // change.
            var questionId = Tag?.ToString();
            if (questionId == null)
                return;
            if (questionId != param.QuestionId)
                return;
            SetQuestionType(param.QuestionType);
        }

        public void DisponseControl()
        {
            // Unregister drops every registration of this control, so it stops receiving type
            // changes before its children are disposed.
            Messenger.Default.Unregister(this);
            AnalysisControl.DisponseControl();
            AnswerControl.DisponseControl();
            TitleControl.DisponseControl();
            ChapterControl.DisponseControl();
        }

        /// <summary>
        /// 改变题目类型
        /// </summary>
        /// <param name="type"></param>
        private void SetQuestionType(QuestionType type)
        {
            // Star heights split the free space by ratio, e.g. for completion questions the title,
            // other, answer and analysis rows get 5/27, 7/27, 9/27 and 6/27; Auto sizes a row to
            // its content.
            switch (type)
            {
                case QuestionType.SingleChoiceQuestion:
                case QuestionType.MultiChoiceQuestion:
                case QuestionType.ReadQuestion:
                    TitleRow.Height = new GridLength(7, GridUnitType.Star);
                    OtherRow.Height = new GridLength(3, GridUnitType.Star);
                    AnswerRow.Height = new GridLength(0, GridUnitType.Auto);
                    AnalysisRow.Height = new GridLength(1, GridUnitType.Star);
                    break;
                case QuestionType.CompletionQuestion:
                    TitleRow.Height = new GridLength(5, GridUnitType.Star);
                    OtherRow.Height = new GridLength(7, GridUnitType.Star);
                    AnswerRow.Height = new GridLength(9, GridUnitType.Star);
                    AnalysisRow.Height = new GridLength(6, GridUnitType.Star);
                    break;
                case QuestionType.ListenQuestion:
                    TitleRow.Height = new GridLength(5, GridUnitType.Star);
                    OtherRow.Height = new GridLength(6, GridUnitType.Star);
                    AnswerRow.Height = new GridLength(3, GridUnitType.Star);
                    AnalysisRow.Height = new GridLength(2, GridUnitType.Star);
                    break;
                case QuestionType.WriteQuestion:
                    // Write questions change only the title and other rows and leave the answer
                    // and analysis heights as the previous type set them; types not listed change
                    // nothing.
                    TitleRow.Height = new GridLength(1, GridUnitType.Star);
                    OtherRow.Height = new GridLength(0, GridUnitType.Auto);
                    break;
                default:
                    break;
            }
        }



    }
}
