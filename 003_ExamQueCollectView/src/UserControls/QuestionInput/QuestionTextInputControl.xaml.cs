/*
 * An HTML editor control for question text that exchanges content with view models through the
 * default MVVM Light messenger. Each instance binds ControlId to its DataContext's TextInputId and
 * registers for the clear, get and set tokens. Every handler drops messages whose id differs, so
 * many editors can listen on the same tokens. A get request is answered by writing the HTML into
 * the message object, while a set loads HTML and the question's image folder. DisponseControl
 * unregisters the instance.
 */
using System.Windows;
using ExamQueCollect.Common.Common;
using ExamQueCollect.Controls;
using ExamQueCollect.Extension;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using System.Windows.Threading;
using ExamQueCollect.View.Views;

namespace ExamQueCollect.View.UserControls.QuestionInput
{
    /// <summary>
    /// QuestionTextInputControl.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionTextInputControl : QuestionGroup
    {
        /// <summary>
        /// 输入框的标识，即视图模型的TextInputId；消息按它找到对应的输入框
        /// </summary>
        public static readonly DependencyProperty ControlIdProperty =
            DependencyProperty.Register("ControlId", typeof(string), typeof(QuestionTextInputControl));

        public string ControlId
        {
            get { return (string)GetValue(ControlIdProperty); }
            set { SetValue(ControlIdProperty, value); }
        }

        public QuestionTextInputControl()
        {
            InitializeComponent();
            // Until this binding resolves, ControlId is null, so handlers match only messages
            // whose id is also null.
            SetBinding(ControlIdProperty, new System.Windows.Data.Binding("TextInputId"));
            // These registrations are removed only by the Unregister call in DisponseControl.
            RegistMessenger();
        }

        #region Message

        private void RegistMessenger()
        {
            Messenger.Default.Register<string>(this, MessageTokenEnum.ClearQuestionText, ClearQuestionText);
            Messenger.Default.Register<GetQuestionTextParam>(this, MessageTokenEnum.GetQuestionText, GetQuestionText);
            Messenger.Default.Register<GetQuestionTextParam>(this, MessageTokenEnum.SetQuestionText, SetQuestionText);
        }

        private void SetQuestionText(GetQuestionTextParam obj)
        {
            if (obj.TextInputId != ControlId)
                return;
            // The editor's folder points at the question's local image directory, and a null
            // Message loads as an empty document.
            Editor.TestFolder = CommonConst.GetImageLocalDir(obj.QuestionId);
            Editor.BodyHtml = obj.Message ?? string.Empty;
        }

        private void ClearQuestionText(string obj)
        {
            // The clear message carries only the target TextInputId as a plain string.
            if (obj != ControlId)
                return;
            ClearDocument();
        }

        private void ClearDocument()
        {
            Editor.BodyHtml = string.Empty;
        }

        private void GetQuestionText(GetQuestionTextParam obj)
        {
            if (obj.TextInputId != ControlId)
                return;
            // The reply is written into the shared param object, so the sender reads obj.Message
            // after Send returns.
            obj.Message = Editor.BodyHtml;
        }

        public virtual void DisponseControl()
        {
            Messenger.Default.Unregister(this);
        }

        #endregion

        private void FormulaButton_OnClick(object sender, RoutedEventArgs e)
        {
            var txt = string.Empty;
            string fileName = string.Empty;
            // On success Word is opened with no document argument and a usage tip is shown, and
            // otherwise a message suggests another formula editor.
            if (GetWordPath(ref fileName))
            {
                CommonHelper.Openfile(fileName);
                txt = "\r\n已为你启动Word编辑器，请在Word中编辑公式并复制，然后返回本软件中进行粘贴使用。\r\n编辑Word后记得（Ctrl+S），以便下次使用\r\n";
            }
            else
            {
                txt = "您没有安装Word办公软件，你可以使用其它公式编辑器。";
            }
            BubbleTip.ShowMessage(txt);
        }

        private bool GetWordPath(ref string fileName)
        {
            // The App Paths key under HKLM names Word's executable in its default (empty-name)
            // value, and fileName is left unchanged when either the key or that value is missing.
            var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\Winword.exe", false);
            if (key == null)
                return false;
            var value = key.GetValue(string.Empty);
            if (value == null)
                return false;
            fileName = value.ToString();

            return true;
        }

        private void CharButton_OnClick(object sender, RoutedEventArgs e)
        {
            var view = new SymbolsView();

            var win =  Window.GetWindow(this);
            
            view.Owner = win;
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // Each symbol chosen in the modal picker is pasted at the editor's current selection.
            view.InsertChar += delegate(object o, string chars)
                {
                    Editor.PasteIntoSelection(chars);
                };
            view.ShowDialog();
        }

        public void InsertSeparator()
        {
            // This pastes the fixed ◆ character at the current selection.
            Editor.PasteIntoSelection("◆");
        }

        private void ImageButton_OnClick(object sender, RoutedEventArgs e)
        {
            //Load Image
            var dialog = new OpenFileDialog
            {
                Title = "请选择要发送的图片",
                Filter = "图像文件(*.bmp;*.gif;*.jpg;*.jpeg;*.png)|*.bmp;*.gif;*.jpg;*.jpeg;*.png",
                Multiselect = false
            };
            var result = dialog.ShowDialog();
            // ShowDialog returns a nullable bool, and both null and false mean no file was chosen.
            if (result == null)
                return;
            if (result == false)
                return;
            var filePath = dialog.FileName;
            // The editor receives the full path of the single selected image file.
            Editor.InsertImageAndCopy(filePath);
        }

        private void HighButton_OnClick(object sender, RoutedEventArgs e)
        {
        }
    }
}
