/*
 * Keeps a nullable number and the text of an editable combo box in step in both directions. A
 * change to ItemsSource rewrites the box's text through ShowNumber, and typing parses the text
 * back into ItemsSource. Both paths share the isUpdating flag, so neither one's write bounces back
 * through the other.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// Picks a number of hours from an editable drop-down (PART_ComboBox) offering 0.5 to 24 in
    /// half hours; other numbers can be typed. ItemsSource holds the number, or null when the box
    /// is empty or holds no number.
    /// </summary>
    [TemplatePart(Name = ComboBoxName, Type = typeof(ComboBox))]
    public class NumberSelectedControl : Control
    {
        private const string ComboBoxName = "PART_ComboBox";

        private ComboBox numberCbo;
        private bool isUpdating;

        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(double?), typeof(NumberSelectedControl),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnItemsSourceChanged));

        static NumberSelectedControl()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(NumberSelectedControl), new FrameworkPropertyMetadata(typeof(NumberSelectedControl)));
        }

        public double? ItemsSource
        {
            get { return (double?)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((NumberSelectedControl)d).ShowNumber();
        }

        public override void OnApplyTemplate()
        {
            if (numberCbo != null)
            {
                // Detaches from the box of a previous template, so a re-applied template does not
                // leave the old box still writing to ItemsSource.
                numberCbo.RemoveHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(NumberCbo_TextChanged));
            }
            base.OnApplyTemplate();
            numberCbo = GetTemplateChild(ComboBoxName) as ComboBox;
            if (numberCbo == null)
            {
                return;
            }
            numberCbo.IsEditable = true;
            numberCbo.Items.Clear();
            // Steps of 0.5 are exact in binary, so the loop lands on 24 itself and adds 48
            // entries: 0.5, 1, 1.5 and so on up to 24.
            for (double i = 0.5; i <= 24; i += 0.5)
            {
                numberCbo.Items.Add(i);
            }
            // Shows the current value before the handler is attached, so filling the box does not
            // parse the text straight back.
            ShowNumber();
            numberCbo.AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler(NumberCbo_TextChanged));
        }

        private void ShowNumber()
        {
            if (numberCbo == null || isUpdating)
            {
                return;
            }
            isUpdating = true;
            // ToString formats with the current culture, which is the same culture that
            // double.TryParse reads with below.
            numberCbo.Text = ItemsSource.HasValue ? ItemsSource.Value.ToString() : string.Empty;
            isUpdating = false;
        }

        private void NumberCbo_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (isUpdating)
            {
                return;
            }
            isUpdating = true;
            double number;
            // Empty or unparsable text stores null. isUpdating is still set when ItemsSource
            // changes, so ShowNumber skips. Typing "1.50" therefore stores 1.5 but leaves "1.50"
            // in the box.
            ItemsSource = double.TryParse(numberCbo.Text, out number) ? number : (double?)null;
            isUpdating = false;
        }
    }
}
