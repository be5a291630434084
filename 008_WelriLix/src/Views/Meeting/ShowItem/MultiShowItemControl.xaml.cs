/*
 * Code-behind for a show-item control whose only addition is the SpareVisibility dependency
 * property, which XAML can set by binding or style.
 */
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;

namespace WelriLix.Views.Meeting.ShowItem
{
    public partial class MultiShowItemControl : UserControl
    {
        public MultiShowItemControl()
        {
            this.InitializeComponent();
        }


        /// <summary>
        /// The registered metadata defaults this to Visible, so it reads Visible until a value is
        /// set.
        /// </summary>
        public Visibility SpareVisibility
        {
            get { return (Visibility)GetValue(SpareVisibilityProperty); }
            set { SetValue(SpareVisibilityProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SpareVisibility.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SpareVisibilityProperty =
            DependencyProperty.Register("SpareVisibility", typeof(Visibility), typeof(MultiShowItemControl), new PropertyMetadata(Visibility.Visible));

    }
}
