/*
 * Picker window that serves two models, UserSelectViewModel and UserSelectModel. Tree selection is
 * forwarded to whichever of them is the data context, while the search and list handlers reach
 * only UserSelectViewModel, through its commands. The tree's ItemsSource is bound to TreeNodeItems
 * in code only when a UserSelectModel becomes the data context.
 */
using System.Windows;
using System.Windows.Controls;
using WelriLix.proxys.vos;
using WelriLix.ViewModels;
using WelriLix.ViewModels.UserSelectNew;
using WelriLix.ViewModels.UserSelectNew.NodeItem;

namespace WelriLix.Views
{
    /// <summary>
    /// UserSelectView.xaml 的交互逻辑
    /// </summary>
    public partial class UserSelectView : Window
    {
        public UserSelectView()
        {
            InitializeComponent();
            CommonWindowBase.RegisterWindow(this, true);
            DataContextChanged += (sender, e) =>
            {
                if (e.NewValue is UserSelectModel)
                {
                    // Other data contexts leave the tree's items source untouched by this handler.
                    TvItem.SetBinding(ItemsControl.ItemsSourceProperty, "TreeNodeItems");
                }
            };
            // Only a UserSelectViewModel has a command run on load; UserSelectModel fills its tree
            // in its own Initialize.
            Loaded += (sender, e) => (DataContext as UserSelectViewModel)?.LoadedCommand?.Execute(null);
        }

        /// <summary>
        /// Both casts are tried, so at most one of the two calls acts; each receives null when the
        /// new item is not the type it expects.
        /// </summary>
        private void TvItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            (DataContext as UserSelectViewModel)?.SetUserSelect(e.NewValue as PropertyNodeItem);
            (DataContext as UserSelectModel)?.SelectItem(e.NewValue as NodeItemBase);
        }

        private void TbSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            (DataContext as UserSelectViewModel)?.SearchTextChangedCommand?.Execute(null);
        }

        private void LbSearch_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as UserSelectViewModel)?.SearchSelectChangedCommand?.Execute(null);
        }

        /// <summary>
        /// The whole current SelectedItems collection is passed, not only the items that changed.
        /// </summary>
        private void LbSelectUsers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            (DataContext as UserSelectViewModel)?.SelectSelectUsersChangedCommand?.Execute(lbSelectUsers.SelectedItems);
        }
    }
}
