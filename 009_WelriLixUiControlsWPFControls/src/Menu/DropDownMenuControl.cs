/*
 * Builds a fresh ContextMenu on every click from the current ItemSource and binds each entry to
 * its data item. When an entry is picked, the item is stored in SelectedItem before
 * SelectedItemChanged is raised, so handlers already see the new selection.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using DropDownMenu.EventArgs;

namespace OnPDCAPlanItem.Menu
{
    /// <summary>
    /// A button that drops down a menu of ItemSource. Each item shows its DisplayName and follows
    /// its IsEnabled; choosing one sets SelectedItem and raises SelectedItemChanged.
    /// </summary>
    public class DropDownMenuControl : Button
    {
        public static readonly DependencyProperty ItemSourceProperty =
            DependencyProperty.Register("ItemSource", typeof(IEnumerable), typeof(DropDownMenuControl), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(DropDownMenuControl), new PropertyMetadata(null));

        public IEnumerable ItemSource
        {
            get { return (IEnumerable)GetValue(ItemSourceProperty); }
            set { SetValue(ItemSourceProperty, value); }
        }

        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public event EventHandler<DropDownMenuEventArgs> SelectedItemChanged;

        protected override void OnClick()
        {
            base.OnClick();
            // With no ItemSource the click has still run base.OnClick, so Click and any command
            // still fire, but no menu opens.
            if (ItemSource == null)
            {
                return;
            }
            var menu = new ContextMenu();
            foreach (var item in ItemSource)
            {
                // The item becomes the DataContext, so the bindings below read its DisplayName and
                // IsEnabled. An item lacking one of those properties leaves that binding without a
                // value rather than throwing.
                var menuItem = new MenuItem { DataContext = item };
                menuItem.SetBinding(HeaderedItemsControl.HeaderProperty, new Binding("DisplayName"));
                menuItem.SetBinding(UIElement.IsEnabledProperty, new Binding("IsEnabled"));
                menuItem.Click += MenuItem_Click;
                menu.Items.Add(menuItem);
            }
            // The menu is placed below this button and opened directly, without becoming the
            // button's ContextMenu property.
            menu.PlacementTarget = this;
            menu.Placement = PlacementMode.Bottom;
            menu.IsOpen = true;
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            var item = ((MenuItem)sender).DataContext;
            SelectedItem = item;
            // Copied to a local so that a handler removed between the null check and the call
            // cannot cause a NullReferenceException.
            var handler = SelectedItemChanged;
            if (handler != null)
            {
                handler(this, new DropDownMenuEventArgs(item));
            }
        }
    }
}
