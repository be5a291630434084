/*
 * Code-behind for a test window derived from NormalWindow. It only loads its XAML content.
 */
using ExamQueCollect.Controls;

namespace ExamQueCollect.View.Test
{
    /// <summary>
    /// HtmlControlTestView.xaml 的交互逻辑
    /// </summary>
    public partial class HtmlControlTestView : NormalWindow
    {
        public HtmlControlTestView()
        {
            InitializeComponent();
        }
    }
}
