using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Views.Meeting.ShowItem
{
    /// <summary>
    /// ShowItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShowItemControl : UserControl
    {
        public ShowItemControl()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// Backed by a dependency property, so it supports binding and styling. When nothing sets
        /// it, it defaults to Visible.
        /// </summary>
        public Visibility SpareVisibility
        {
            get { return (Visibility)GetValue(SpareVisibilityProperty); }
            set { SetValue(SpareVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SpareVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SpareVisibilityProperty =
            DependencyProperty.Register("SpareVisibility", typeof(Visibility), typeof(ShowItemControl), new PropertyMetadata(Visibility.Visible));

    }
}
