/*
 * Carries the five texts of a confirmation dialog. They are set once in the constructor and have
 * private setters, so they never change afterwards and raise no change notifications.
 */
using GalaSoft.MvvmLight;

namespace ExamQueCollect.ViewModel.ViewModels
{
    /// <summary>
    /// 确认对话框的显示内容
    /// </summary>
    public class DialogViewModel : ViewModelBase
    {
        public DialogViewModel(string title, string text, string remark, string okText, string cancelText)
        {
            Title = title;
            Text = text;
            Remark = remark;
            OkText = okText;
            CancelText = cancelText;
        }

        public string Title { get; private set; }

        public string Text { get; private set; }

        public string Remark { get; private set; }

        public string OkText { get; private set; }

        public string CancelText { get; private set; }
    }
}
