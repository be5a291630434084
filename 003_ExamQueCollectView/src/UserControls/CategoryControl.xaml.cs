/*
 * Code-behind only loads the XAML layout; this control adds no logic of its own.
 */
using System.Windows.Controls;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// 试题属性：难度、适用课程与学历（数据上下文：试题编辑视图模型）
    /// </summary>
    public partial class CategoryControl : UserControl
    {
        public CategoryControl()
        {
            InitializeComponent();
        }
    }
}
