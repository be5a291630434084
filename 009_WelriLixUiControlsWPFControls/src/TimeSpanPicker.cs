/*
 * Mirrors a string time in two combo boxes of whole numbers. A new TimeSpan value is parsed and
 * selected in the boxes through SetSource, and a selection in either box writes "hour:minute" back
 * to TimeSpan. isUpdating is set while SetSource selects, which keeps those selections from
 * writing back. The boxes are filled and the handlers attached only in OnApplyTemplate, so
 * SetSource does nothing until a template with both parts exists.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace WelriLix.Ui.Controls.WPF.Controls
{
    /// <summary>
    /// Picks a time of day with an hour and a minute drop-down (PART_Hour, PART_Minute). TimeSpan
    /// holds the choice as "H:m" text, the form the plan items store, e.g. "9:5" for 09:05.
    /// </summary>
    [TemplatePart(Name = HourComboBoxName, Type = typeof(ComboBox))]
    [TemplatePart(Name = MinuteComboBoxName, Type = typeof(ComboBox))]
    public class TimeSpanPicker : Control
    {
        private const string HourComboBoxName = "PART_Hour";
        private const string MinuteComboBoxName = "PART_Minute";

        private ComboBox hourCbo;
        private ComboBox minuteCbo;
        private bool isUpdating;

        public static readonly DependencyProperty TimeSpanProperty =
            DependencyProperty.Register("TimeSpan", typeof(string), typeof(TimeSpanPicker),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnTimeSpanChanged));

        static TimeSpanPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpanPicker), new FrameworkPropertyMetadata(typeof(TimeSpanPicker)));
        }

        public string TimeSpan
        {
            get { return (string)GetValue(TimeSpanProperty); }
            set { SetValue(TimeSpanProperty, value); }
        }

        private static void OnTimeSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TimeSpanPicker)d).SetSource(e.NewValue as string);
        }

        /// <summary>
        /// Shows the given "H:m" time in the drop-downs; text that is no time clears them.
        /// </summary>
        public void SetSource(string time)
        {
            // Calls made before the template is applied return here, and OnApplyTemplate later
            // shows the stored value. A direct call only changes the boxes and leaves the TimeSpan
            // property as it is.
            if (hourCbo == null || minuteCbo == null)
            {
                return;
            }
            isUpdating = true;
            // The type is qualified with System because inside this class the name TimeSpan refers
            // to the string property.
            System.TimeSpan value;
            if (!string.IsNullOrEmpty(time) && System.TimeSpan.TryParse(time, out value))
            {
                // The boxed int matches the int items by value, so "9:5" selects 9 and 5. Hours is
                // the hour within a day, so "1.02:03" shows 2 in the hour box.
                hourCbo.SelectedItem = value.Hours;
                minuteCbo.SelectedItem = value.Minutes;
            }
            else
            {
                hourCbo.SelectedItem = null;
                minuteCbo.SelectedItem = null;
            }
            isUpdating = false;
        }

        public override void OnApplyTemplate()
        {
            if (hourCbo != null)
            {
                hourCbo.SelectionChanged -= TimeCbo_SelectionChanged;
            }
            if (minuteCbo != null)
            {
                minuteCbo.SelectionChanged -= TimeCbo_SelectionChanged;
            }
            base.OnApplyTemplate();
            hourCbo = GetTemplateChild(HourComboBoxName) as ComboBox;
            minuteCbo = GetTemplateChild(MinuteComboBoxName) as ComboBox;
            if (hourCbo == null || minuteCbo == null)
            {
                return;
            }
            hourCbo.Items.Clear();
            for (int i = 0; i < 24; i++)
            {
                hourCbo.Items.Add(i);
            }
            minuteCbo.Items.Clear();
            for (int i = 0; i < 60; i++)
            {
                minuteCbo.Items.Add(i);
            }
            // Fills the boxes from the current value before the handlers are attached, so this
            // initial selection writes nothing back.
            SetSource(TimeSpan);
            hourCbo.SelectionChanged += TimeCbo_SelectionChanged;
            minuteCbo.SelectionChanged += TimeCbo_SelectionChanged;
        }

        private void TimeCbo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (isUpdating)
            {
                return;
            }
            // A missing part of the time counts as 0, so picking only an hour gives "H:0".
            int hour = hourCbo.SelectedItem == null ? 0 : (int)hourCbo.SelectedItem;
            int minute = minuteCbo.SelectedItem == null ? 0 : (int)minuteCbo.SelectedItem;
            // The numbers are joined without padding, so 9 and 5 give "9:5", not "09:05". Setting
            // TimeSpan re-enters SetSource, which selects the same items again while isUpdating is
            // set.
            TimeSpan = hour + ":" + minute;
        }
    }
}
