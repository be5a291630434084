/*
 * Code-behind for a user control that exposes one bindable dependency property, SpareVisibility,
 * which stays Visibility.Visible until a binding or setter changes it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Views.Meeting.ShowItem
{
    /// <summary>
    /// MultiShowItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class MultiShowItemControl : UserControl
    {
        public MultiShowItemControl()
        {
            InitializeComponent();
        }


        /// <summary>
        /// 备用图片标识
        /// </summary>
        public static readonly DependencyProperty SpareVisibilityProperty =
            DependencyProperty.Register("SpareVisibility", typeof(Visibility), typeof(MultiShowItemControl), new PropertyMetadata(Visibility.Visible));

        [Description("备用是否显示")]
        public Visibility SpareVisibility
        {
            // The CLR wrapper only reads and writes the dependency property, and WPF bindings and
            // styles set the property directly without passing through it.
            get { return (Visibility)GetValue(SpareVisibilityProperty); }
            set { SetValue(SpareVisibilityProperty, value); }
        }
    }
}
