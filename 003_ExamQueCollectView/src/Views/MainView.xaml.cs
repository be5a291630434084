/*
 * This main window turns Messenger.Default requests from view models into modal windows, a bubble
 * tip or a file picker. The constructor registers the handlers with this window as recipient and
 * shrinks the window to fit the primary screen. Most handlers wrap the message parameter in a view
 * model, centre the new window on this one and block in ShowDialog. Messenger sends are
 * synchronous, so the sender reads results back from the same parameter object once Send returns.
 * On closing, the window asks listeners for the upload count and confirms through its own dialog
 * handler.
 */
using System.ComponentModel;
using System.Windows;
using ExamQueCollect.Common;
using ExamQueCollect.Controls;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.CommonModels;
using ExamQueCollect.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;

namespace ExamQueCollect.View.Views
{
    public partial class MainView : NormalWindow
    {
        public MainView()
        {
            InitializeComponent();
            // Registration happens before any sizing, so requests reach this window as soon as it
            // is constructed.
            RegisterMessenger();
            // Caps each dimension at the full-screen client size minus 120 but never enlarges. For
            // example, with FullPrimaryScreenHeight 1040 and Height 1100, height becomes 920,
            // while an 800-high window stays 800.
            var height = SystemParameters.FullPrimaryScreenHeight - 120;
            if (height < Height)
            {
                Height = height;
            }
            var width = SystemParameters.FullPrimaryScreenWidth - 120;
            if (width < Width)
            {
                Width = width;
            }
        }

        private void RegisterMessenger()
        {
            // Each handler is registered under a MessageTokenEnum value, so only sends that carry
            // the same token and parameter type reach it.
            Messenger.Default.Register<ChapterChangedParam>(this, MessageTokenEnum.ChangeChapter, ChangeChapter);
            Messenger.Default.Register<AddAttachParam>(this, MessageTokenEnum.AddAttach, AddAttach);
            Messenger.Default.Register<AddChildQuestionParam>(this, MessageTokenEnum.AddChildQuestion,
                AddChildQuestion);
            Messenger.Default.Register<ShowDialogParam>(this, MessageTokenEnum.ShowDialogView, ShowDialogMain);
            Messenger.Default.Register<ShowUploadedQuestionParam>(this, MessageTokenEnum.ShowUploadedQuestionView,
                ShowUploadedQuestionHintView);
            Messenger.Default.Register<string>(this, MessageTokenEnum.ShowMainHint, ShowMainHint);
            Messenger.Default.Register<ShowBubbleTipParam>(this, MessageTokenEnum.ShowBubbleTip, ShowBubbleTip);
            Messenger.Default.Register<PropertyChangeParam>(this, MessageTokenEnum.SettingProperty, PropertyChange);
            Messenger.Default.Register<QuestionInfoModel>(this, MessageTokenEnum.ShowPreview, ShowPreviewView);
            // Any bool sent under this token switches MainTab back to its first tab. The bool's
            // value is ignored.
            Messenger.Default.Register<bool>(this, MessageTokenEnum.注消批量控件, isReturn => MainTab.SelectedIndex = 0);
        }

        private void CourseTree_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            var model = DataContext as MainViewModel;
            // e.NewValue is null when the tree selection is cleared, so the command runs only for
            // an actual selected node.
            if (model != null && e.NewValue != null)
            {
                model.TreeNodeSelectedCommand.Execute(e.NewValue);
            }
        }

        private void QuestionTypeFilter_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            var model = DataContext as MainViewModel;
            if (model != null)
            {
                // The command receives the view model's SelectQuestionTypeModel, not the event's
                // added items.
                model.QuestionTypeFilterCommand.Execute(model.SelectQuestionTypeModel);
            }
        }

        void ShowPreviewView(QuestionInfoModel obj)
        {
            var view = new PreviewView()
            {
                DataContext = new PreviewViewModel(obj),
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            view.ShowDialog();
        }

        private void PropertyChange(PropertyChangeParam param)
        {
            var view = new PropertyBatchSettingView()
            {
                DataContext = new PropertyBatchSettingViewModel(param),
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            view.ShowDialog();
        }

        private void ShowBubbleTip(ShowBubbleTipParam obj)
        {
            // Only tips tagged UploadView are shown in this window's BubbleTip. Tips for any other
            // view type return without effect.
            if (obj.ViewControlType != ViewControlType.UploadView)
            {
                return;
            }
            BubbleTip.ShowMessage(obj.Message);
        }

        private void ShowMainHint(string message)
        {
            HintView view = new HintView(message)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            view.ShowDialog();
        }

        private void ShowUploadedQuestionHintView(ShowUploadedQuestionParam param)
        {
            var view = new DialogUploadView()
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                DataContext = new DialogUploadViewModel(param)
            };
            view.ShowDialog();
        }

        /// <summary>
        /// Dialog requests for other views go to their own listeners, so only UploadView and AllView
        /// (the main list's delete confirmation) requests are shown here.
        /// </summary>
        private void ShowDialogMain(ShowDialogParam param)
        {
            if (param.ViewControlType != ViewControlType.UploadView && param.ViewControlType != ViewControlType.AllView)
            {
                return;
            }
            // DialogView writes IsOk back into param, so the sender sees the answer when Send
            // returns, as MainView_OnClosing does.
            var view = new DialogView(param)
            {
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            view.ShowDialog();
        }

        private void AddChildQuestion(AddChildQuestionParam param)
        {
            var view = new ChildQuestionView();
            var viewModel = new ChildQuestionViewModel(param);
            view.DataContext = viewModel;
            view.Owner = this;
            view.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            view.ShowDialog();
        }

        private void AddAttach(AddAttachParam param)
        {
            // Multiselect lets FileNames carry several paths. The result travels back through
            // param for the sender to read after Send returns.
            var openDialog = new OpenFileDialog
            {
                Title = "选择附件",
                Multiselect = true
            };
            // ShowDialog returns bool?, so cancel and close both count as no choice. In that case
            // IsAdd is false and FileNames is left as it was.
            if (openDialog.ShowDialog() == true)
            {
                var fileNameArr = openDialog.FileNames;
                param.FileNames = fileNameArr;
                param.IsAdd = true;
            }
            else
                param.IsAdd = false;
        }

        private void ChangeChapter(ChapterChangedParam param)
        {
            var view = new MoveChapterView()
            {
                DataContext = new MoveChapterViewModel(param),
                Owner = this,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            view.ShowDialog();
        }

        private void UploadButton_OnClick(object sender, RoutedEventArgs e)
        {
            UploadPopup.IsOpen = true;
        }

        private void MainView_OnClosing(object sender, CancelEventArgs e)
        {
            var isCancelClose = false;
            var isUpload = new ClosingMainViewParam();
            // The send is synchronous, so listeners on ClosingMainView fill UploadingCount on this
            // object before the next line reads it.
            Messenger.Default.Send(isUpload, MessageTokenEnum.ClosingMainView);
            if (isUpload.UploadingCount > 0)
            {
                var dialogParam = new ShowDialogParam("关闭提示", "正在上传试题，确定要关闭软件吗？", "关闭软件，会自动终止上传中的试题及相关文件，您需要在下次启动时重新上传。", "确定", "取消")
                {
                    ViewControlType = ViewControlType.UploadView
                };
                // Tagged UploadView so that ShowDialogMain in this window accepts it and shows
                // DialogView modally. Only that dialog's OK button sets IsOk to true.
                Messenger.Default.Send(dialogParam, MessageTokenEnum.ShowDialogView);
                // Cancel keeps the main window open. When no uploads are running, isCancelClose
                // stays false and the window closes without asking.
                isCancelClose = !dialogParam.IsOk;
            }
            e.Cancel = isCancelClose;
        }
    }
}
