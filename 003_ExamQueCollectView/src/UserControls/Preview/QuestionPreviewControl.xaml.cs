/*
 * A code-behind for the question preview control that only loads its XAML-defined layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace ExamQueCollect.View.UserControls.Preview
{
    /// <summary>
    /// QuestionPreviewControl.xaml 的交互逻辑
    /// </summary>
    public partial class QuestionPreviewControl : UserControl
    {
        public QuestionPreviewControl()
        {
            InitializeComponent();
        }
    }
}
