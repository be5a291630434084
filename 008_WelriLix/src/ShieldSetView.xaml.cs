/*
 * Creates a ShieldSetViewModel, makes it the DataContext and has it load when the view's Loaded
 * event fires. Each add button reads the selection of one list view (lvwUser, lvwGroup,
 * lvwDiscuss) and passes it to the matching model method. Each delete button does the same with
 * its lvwShield counterpart. Confirm saves and then closes, while the close and BtConsole buttons
 * close without saving.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using WelriLix.mvc.ViewModel;

namespace WelriLix
{
    public partial class ShieldSetView
    {
        /// <summary>
        /// Created once in the constructor and used by every handler, so Load, the add and delete
        /// calls and Save all work on this one instance.
        /// </summary>
        ShieldSetViewModel model;
        public ShieldSetView()
        {
            InitializeComponent();

            model = new ShieldSetViewModel();
            this.DataContext = model;
        }
        private void ShieldSetView_OnLoaded(object sender, RoutedEventArgs e)
        {
            model.Load();
        }

        private void WMbtClose_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WMbtMin_OnClick(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void BtConsole_OnClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void BtAdd_OnClick(object sender, RoutedEventArgs e)
        {
            // ToList copies the selected items into a new list, so the model gets a snapshot and
            // not the live SelectedItems collection.
            var newItems = lvwUser.SelectedItems.Cast<object>().ToList();
            model.UserAdd(newItems);
        }

        private void BtDelete_OnClick(object sender, RoutedEventArgs e)
        {
            var newItems = lvwShieldUser.SelectedItems.Cast<object>().ToList();
            model.UserDelete(newItems);
        }

        private void UIElement_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove only works while the left mouse button is held down, which is why it is
            // checked here.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void BtGroupAdd_OnClick(object sender, RoutedEventArgs e)
        {
            var newItems = lvwGroup.SelectedItems.Cast<object>().ToList();
            model.GroupAdd(newItems);
        }

        private void BtGroupDelete_OnClick(object sender, RoutedEventArgs e)
        {
            var newItems = lvwShieldGroup.SelectedItems.Cast<object>().ToList();
            model.GroupDelete(newItems);
        }

        private void BtDiscussAdd_OnClick(object sender, RoutedEventArgs e)
        {
            var newItems = lvwDiscuss.SelectedItems.Cast<object>().ToList();
            model.DiscussAdd(newItems);
        }

        private void BtDiscussDelete_OnClick(object sender, RoutedEventArgs e)
        {
            var newItems = lvwShieldDiscuss.SelectedItems.Cast<object>().ToList();
            model.DiscussDelete(newItems);
        }

        private void BtConfirm_OnClick(object sender, RoutedEventArgs e)
        {
            // Save comes before Close, and this is the only handler that calls Save.
            model.Save();
            Close();
        }
    }
}
