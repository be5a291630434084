/*
 * Code-behind only loads the XAML layout; this control adds no logic of its own.
 */
using System.Windows.Controls;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// 试题属性：关键字与知识点（数据上下文：试题编辑视图模型）
    /// </summary>
    public partial class KnowledgeControl : UserControl
    {
        public KnowledgeControl()
        {
            InitializeComponent();
        }
    }
}
