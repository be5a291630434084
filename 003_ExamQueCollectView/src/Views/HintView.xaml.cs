/*
 * A modal message box: the constructor puts the given text into TxtTextBlock, and OK just closes
 * the window.
 */
using System.Windows;
using ExamQueCollect.Controls;

namespace ExamQueCollect.View.Views
{
    public partial class HintView : NormalWindow
    {
        public HintView(string message)
        {
            InitializeComponent();
            TxtTextBlock.Text = message;
        }

        private void OkButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
