/*
 * Preview window whose code-behind only loads the XAML and closes the window from its close
 * button.
 */
using System.Windows;
using ExamQueCollect.Controls;

namespace ExamQueCollect.View.Views
{
    /// <summary>
    /// PreviewView.xaml 的交互逻辑（数据上下文：PreviewViewModel）
    /// </summary>
    public partial class PreviewView : NormalWindow
    {
        public PreviewView()
        {
            InitializeComponent();
        }

        private void CloseButton_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
