/*
 * An attached property that, when set to true on a TabControl, gives every tab an equal share of
 * the control's width and recalculates it on Loaded and on each size change. Other element types
 * and false values are ignored.
 */
using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Views.Meeting.MeetingUser
{
    public class TabItemsStretch
    {
        public static readonly DependencyProperty IsStretchProperty = DependencyProperty.RegisterAttached(
            "IsStretch", typeof(bool), typeof(TabItemsStretch), new PropertyMetadata(false, IsStretchPropertyChangedCallback));


        public static void SetIsStretch(DependencyObject element, bool value)
        {
            element.SetValue(IsStretchProperty, value);
        }

        public static bool GetIsStretch(DependencyObject element)
        {
            return (bool)element.GetValue(IsStretchProperty);
        }

        /// <summary>
        /// Each change to true adds another Loaded and SizeChanged handler pair. Every item is cast
        /// to TabItem, so the control's items must be TabItem instances, not data objects.
        /// </summary>
        private static void IsStretchPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var tabcontrol = d as TabControl;
            if (tabcontrol == null)
                return;
            if (!e.NewValue.Equals(true))
                return;
            tabcontrol.Loaded += (o, eventArgs) => ReLoadItemsWidth();
            tabcontrol.SizeChanged += (sender, args) => ReLoadItemsWidth();

            void ReLoadItemsWidth()
            {
                double width = tabcontrol.ActualWidth;
                int count = tabcontrol.Items.Count;
                // A TabControl 600 wide with 4 items gives each tab 150. With no items the loop
                // body never runs, so the result of dividing by zero is not used.
                double tabwidth = width / count;
                foreach (var item in tabcontrol.Items)
                {
                    ((TabItem)item).Width = tabwidth;
                }
            }
        }
    }
}
