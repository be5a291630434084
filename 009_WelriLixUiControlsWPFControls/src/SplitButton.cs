using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// A button with a drop-down part. The menu is the ContextMenu, or, when none is set, a menu
    /// of the Items written inside the button. The template supplies PART_DropDown, which opens
    /// the menu; Mode says what a click on the button itself does.
    /// </summary>
    [TemplatePart(Name = DropDownButtonName, Type = typeof(ButtonBase))]
    [ContentProperty("Items")]
    public class SplitButton : Button
    {
        private const string DropDownButtonName = "PART_DropDown";

        private ButtonBase dropDownButton;

        public static readonly DependencyProperty ModeProperty =
            DependencyProperty.Register("Mode", typeof(SplitButtonMode), typeof(SplitButton), new PropertyMetadata(SplitButtonMode.Split));

        public static readonly DependencyProperty IsContextMenuOpenProperty =
            DependencyProperty.Register("IsContextMenuOpen", typeof(bool), typeof(SplitButton),
                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnIsContextMenuOpenChanged));

        static SplitButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SplitButton), new FrameworkPropertyMetadata(typeof(SplitButton)));
        }

        public SplitButton()
        {
            Items = new ObservableCollection<object>();
        }

        /// <summary>
        /// The menu items written inside the button.
        /// </summary>
        public ObservableCollection<object> Items { get; private set; }

        public SplitButtonMode Mode
        {
            get { return (SplitButtonMode)GetValue(ModeProperty); }
            set { SetValue(ModeProperty, value); }
        }

        /// <summary>
        /// Opens or closes the drop-down menu.
        /// </summary>
        public bool IsContextMenuOpen
        {
            get { return (bool)GetValue(IsContextMenuOpenProperty); }
            set { SetValue(IsContextMenuOpenProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            if (dropDownButton != null)
            {
                dropDownButton.Click -= DropDownButton_Click;
            }
            base.OnApplyTemplate();
            dropDownButton = GetTemplateChild(DropDownButtonName) as ButtonBase;
            if (dropDownButton != null)
            {
                dropDownButton.Click += DropDownButton_Click;
            }
        }

        protected override void OnClick()
        {
            if (Mode == SplitButtonMode.Dropdown)
            {
                IsContextMenuOpen = true;
                return;
            }
            base.OnClick();
        }

        private void DropDownButton_Click(object sender, RoutedEventArgs e)
        {
            // Handled here, so the drop-down part does not count as a click on the button.
            e.Handled = true;
            IsContextMenuOpen = true;
        }

        private static void OnIsContextMenuOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (SplitButton)d;
            var menu = button.GetMenu();
            if (menu == null)
            {
                if ((bool)e.NewValue)
                {
                    button.IsContextMenuOpen = false;
                }
                return;
            }
            if ((bool)e.NewValue)
            {
                menu.PlacementTarget = button;
                menu.Placement = PlacementMode.Bottom;
            }
            menu.IsOpen = (bool)e.NewValue;
        }

        private ContextMenu GetMenu()
        {
            if (ContextMenu == null)
            {
                if (Items.Count == 0)
                {
                    return null;
                }
                ContextMenu = new ContextMenu { ItemsSource = Items };
            }
            // Subscribed once per menu, so closing the menu by any means clears the flag.
            ContextMenu.Closed -= ContextMenu_Closed;
            ContextMenu.Closed += ContextMenu_Closed;
            return ContextMenu;
        }

        private void ContextMenu_Closed(object sender, RoutedEventArgs e)
        {
            IsContextMenuOpen = false;
        }
    }
}
