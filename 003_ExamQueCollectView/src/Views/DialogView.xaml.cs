/*
 * Shows a confirm dialog built from a ShowDialogParam. The constructor keeps the param and binds a
 * DialogViewModel to its five texts. The answer goes back by setting IsOk on that same object,
 * which the sender reads after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using ExamQueCollect.Controls;
using ExamQueCollect.Model.MessageParam;
using ExamQueCollect.ViewModel.ViewModels;

namespace ExamQueCollect.View.Views
{
    public partial class DialogView : NormalWindow
    {
        private readonly ShowDialogParam _param;

        public DialogView(ShowDialogParam param)
        {
            InitializeComponent();
            _param = param;
            DataContext = new DialogViewModel(_param.Title, _param.Text, _param.Remark, _param.OkText, _param.CancelText);
        }

        private void CancelButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            // Only the OK button sets IsOk. Cancel, or closing the window any other way, leaves it
            // unchanged.
            _param.IsOk = true;
            Close();
        }
    }
}
