/*
 * Handles double-clicks in the discussion list by walking up the visual tree from the clicked
 * element to its ListViewItem. When that item's data is a GroupInfoModelBase, it asks
 * ChatProcess2.OpenWindow to open a window for the group's name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace WelriLix.Views.MainDiscuss
{
    /// <summary>
    /// MainDiscussControl.xaml 的交互逻辑
    /// </summary>
    public partial class MainDiscussControl
    {
        public MainDiscussControl()
        {
            InitializeComponent();
        }

        private void Lst_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = VisualUpwardSearch<ListViewItem>(e.OriginalSource);
            // A double-click outside any item, such as on empty list space, finds no ListViewItem,
            // so the event is marked handled and nothing opens.
            if (item == null)
            {
                e.Handled = true;
                return;
            }
            // A double-clicked discussion opens its window, as the group lists do.
            var group = item.DataContext as WelriLix.mvc.proxys.GroupInfoDir.GroupInfoModelBase;
            if (group != null)
            {
                ChatProcess2.OpenWindow(true, group.GroupName);
            }
        }

        #region VisualUpwardSearch
        private T VisualUpwardSearch<T>(object value) where T : class
        {
            DependencyObject source = value as DependencyObject;

            // Only the exact type matches, so a subclass of T is passed over, and reaching the top
            // of the tree yields null.
            while (source != null && source.GetType() != typeof(T))
            {
                source = VisualTreeHelper.GetParent(source);
            }

            return source as T;
        } 
        #endregion 
    }
}
