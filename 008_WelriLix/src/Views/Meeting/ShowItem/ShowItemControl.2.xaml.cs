/*
 * Code-behind for a user control that builds its XAML and exposes one bindable property,
 * SpareVisibility, which defaults to Visible.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.ViewModels.Common;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.Near.NearCommon;


namespace WelriLix.Views.Meeting.ShowItem
{
    /// <summary>
    /// ShowItemControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShowItemControl : UserControl
    {
        /// <summary>
        /// No change callback is registered, so setting the property runs no code in this class.
        /// </summary>
        public static readonly DependencyProperty SpareVisibilityProperty = DependencyProperty.Register(
            "SpareVisibility", typeof(Visibility), typeof(ShowItemControl), new PropertyMetadata(Visibility.Visible));

        public ShowItemControl()
        {
            this.InitializeComponent();
        }

        public Visibility SpareVisibility
        {
            get { return (Visibility)GetValue(SpareVisibilityProperty); }
            set { SetValue(SpareVisibilityProperty, value); }
        }

    }
}
