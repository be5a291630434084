/*
 * Code-behind only loads the XAML layout; this control adds no logic of its own.
 */
using System.Windows.Controls;

namespace ExamQueCollect.View.UserControls
{
    /// <summary>
    /// 试题属性：适用地区与学校类型（数据上下文：试题编辑视图模型）
    /// </summary>
    public partial class PrivacyControl : UserControl
    {
        public PrivacyControl()
        {
            InitializeComponent();
        }
    }
}
