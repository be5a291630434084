/*
 * View-model side of a text input that talks to its view only through MvvmLight messages carrying
 * TextInputId. Reading sends GetQuestionText and takes the content that a recipient writes back
 * into the parameter. Writing sends SetQuestionText with the text and the question id, and
 * AnalysisControlModel reuses that path for analysis text.
 */
namespace ExamQueCollect.ViewModel.UserControlsModels
{
    using ExamQueCollect.Common.Common;
    using ExamQueCollect.Model.Enum;
    using ExamQueCollect.Model.MessageParam;
    using ExamQueCollect.ViewModel.CommonModels;
    using GalaSoft.MvvmLight.Command;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Windows.Input;

    public class QuestionTextInputViewModel : CommonModelBase
    {
        private string textInputId;

        public string TextInputId
        {
            get { return textInputId; }
            set { Set("TextInputId", ref textInputId, value); }
        }

        public ICommand AddChars { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
            // The backing field is assigned directly, so no change notification is raised for the
            // first id. A new GUID gives each instance its own id for its messages.
            textInputId = Guid.NewGuid().ToString();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            AddChars = new RelayCommand(AddChar);
        }

        private void AddChar()
        {
        }

        /// <summary>
        ///        获取试题文本内容，可能含有图片等内容
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public bool GetQuestionText(ref string text)
        {
            GetQuestionTextParam param = new GetQuestionTextParam();
            param.TextInputId = textInputId;
            Messenger.Default.Send(param, MessageTokenEnum.GetQuestionText);
            // Message holds whatever a recipient set during the synchronous Send.
            string rtfText = param.Message;
            // The emptiness check uses the NoHTML result, while text receives the unstripped
            // content. When the method returns false, text keeps its incoming value.
            string str = HtmlHelper.NoHTML(rtfText);
            if (string.IsNullOrEmpty(str))
            {
                return false;
            }
            text = rtfText;
            return true;
        }

        public void SetQuestionTest(string questionId, string text)
        {   
            GetQuestionTextParam param = new GetQuestionTextParam();
            param.TextInputId = textInputId;
            param.Message = text;
            param.QuestionId = questionId;
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(param, MessageTokenEnum.SetQuestionText);
        }

        public override void Cleanup()
        {
            base.Cleanup();
        }
    }

    public class AnalysisControlModel : QuestionTextInputViewModel
    {
        public void UpdateAnalysis(string questionId, string analysis)
        {
            // Sends the analysis through SetQuestionTest under this instance's TextInputId.
            SetQuestionTest(questionId, analysis);
        }
    }
}
