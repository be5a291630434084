/*
 * Edits a single DateTime with a date picker and three combo boxes for hour, minute and second,
 * all taken from the control's template. OnApplyTemplate fetches the parts, fills the combo boxes
 * with integer items, pushes Value into them through InitDate, and only then hooks their change
 * events. Each handler rebuilds a DateTime from the current Value with one component replaced and
 * writes it back to Value. The Value callback then re-runs InitDate, which resyncs every part and
 * executes TimeChangedCommand. The equality checks in the handlers stop this round trip from
 * repeating.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelriLix.Ui.Controls.WPF.Controls.DatePickerEx
{
    [TemplatePart(Name = DateTimePicker.PART_DatePicker, Type = typeof(DatePicker))]
    [TemplatePart(Name = DateTimePicker.PART_Hour_ComboBox, Type = typeof(ComboBox))]
    [TemplatePart(Name = DateTimePicker.PART_Minte_ComboBox, Type = typeof(ComboBox))]
    [TemplatePart(Name = DateTimePicker.PART_Second_ComboBox, Type = typeof(ComboBox))]
    public class DateTimePicker : Control
    {
        #region Consts
        private const string PART_DatePicker = "PART_DatePicker";
        private const string PART_Hour_ComboBox = "PART_Hour_ComboBox";
        private const string PART_Minte_ComboBox = "PART_Minte_ComboBox";
        private const string PART_Second_ComboBox = "PART_Second_ComboBox";
        private const string _hourFormat = "{0}点";
        private const string _minteFormat = "{0:00}分";
        private const string _secondFormat = "{0:00}秒";
        #endregion

        #region Fields
        private DatePicker _datePicker;
        /// <summary>
        /// These hold the parts of the currently applied template and are replaced on each
        /// OnApplyTemplate.
        /// </summary>
        private ComboBox _hourCbo,
                         _minteCbo,
                         _secondCbo;
        #endregion
        #region DependencyProperty

        #region TimeChangedCommandParamer
        /// <summary>
        /// Passed as the argument to TimeChangedCommand.Execute at the end of each InitDate.
        /// </summary>
        public static readonly DependencyProperty TimeChangedCommandParamerProperty =
            DependencyProperty.Register("TimeChangedCommandParamer",
                                        typeof(object),
                                        typeof(DateTimePicker),
                                        new PropertyMetadata(null));
        public object TimeChangedCommandParamer
        {
            get { return GetValue(TimeChangedCommandParamerProperty); }
            set { SetValue(TimeChangedCommandParamerProperty, value); }
        }
        #endregion

        #region TimeChangedCommand
        /// <summary>
        /// Executed on every Value change and on each template application, with no CanExecute
        /// check.
        /// </summary>
        public static readonly DependencyProperty TimeChangedCommandProperty =
            DependencyProperty.Register("TimeChangedCommand",
                                        typeof(ICommand),
                                        typeof(DateTimePicker),
                                        new PropertyMetadata(null));
        public ICommand TimeChangedCommand
        {
            get { return (ICommand)GetValue(TimeChangedCommandProperty); }
            set { SetValue(TimeChangedCommandProperty, value); }
        }
        #endregion

        #region Value
        // Using a DependencyProperty as the backing store for Value.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(DateTime), typeof(DateTimePicker), new PropertyMetadata(default(DateTime), ValuePropertyChangedCallback));

        #endregion

        #region DateVisiblity
        public static readonly DependencyProperty DateVisiblityProperty =
            DependencyProperty.Register("DateVisiblity", typeof(Visibility), typeof(DateTimePicker),
                new PropertyMetadata(Visibility.Visible));
        public Visibility DateVisiblity
        {
            get { return (Visibility)GetValue(DateVisiblityProperty); }
            set { SetValue(DateVisiblityProperty, value); }
        }
        #endregion

        #region MinTimeProperty
        // Using a DependencyProperty as the backing store for MinTimeProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MinTimeProperty =
                DependencyProperty.Register("MinTime",
                    typeof(TimeSpan),
                    typeof(DateTimePicker),
                    new PropertyMetadata(new TimeSpan(0,0,0), MinTimePropertyChangedCallback));
        private static void MinTimePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }
        /// <summary>
        /// Only its Hours component is read, as the first hour item when the template is applied,
        /// so later changes take effect only when the template is applied again.
        /// </summary>
        public TimeSpan MinTime
        {
            get { return (TimeSpan)GetValue(MinTimeProperty); }
            set { SetValue(MinTimeProperty, value); }
        }
        #endregion

        #region MaxTimeProperty
        // Using a DependencyProperty as the backing store for MaxTimeProperty.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty MaxTimeProperty =
            DependencyProperty.Register("MaxTime", typeof(TimeSpan), typeof(DateTimePicker), 
                new PropertyMetadata(new TimeSpan(23, 55, 0)));
        /// <summary>
        /// Only Hours is read: it sets the last hour item, and picking that hour resets minutes and
        /// seconds to zero.
        /// </summary>
        public TimeSpan MaxTime
        {
            get { return (TimeSpan)GetValue(MaxTimeProperty); }
            set { SetValue(MaxTimeProperty, value); }
        }
        #endregion
        #endregion
        #region Constructor
        /// <summary>
        /// The default style is keyed to this type, so the template that supplies the named parts
        /// comes from that style.
        /// </summary>
        static DateTimePicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DateTimePicker), new FrameworkPropertyMetadata(typeof(DateTimePicker)));
        }

        #endregion
        #region Property ChangedCallBack

        private static void ValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs arg)
        {
            var _this = d as DateTimePicker;
            if (_this == null) return;
            var val = (DateTime)arg.NewValue;
            // InitDate reads Value again instead of using the new value from the event args.
            _this.InitDate();
        }

        /// <summary>
        /// 初始化时间
        /// </summary>
        private void InitDate()
        {
            var value = Value;
            if (_datePicker != null)
            {
                // Only the date goes to the date picker; the time of day is carried by the combo
                // boxes.
                _datePicker.SelectedDate = value.Date;
            }
            if (_hourCbo != null)
            {
                // SelectedValue is matched against the integer items, so an hour outside
                // MinTime.Hours..MaxTime.Hours matches none.
                _hourCbo.SelectedValue = value.Hour;
            }
            if (_minteCbo != null)
            {
                // Minute items step by 5 and second items by 10, so for example minute 7 or second
                // 35 matches no item.
                _minteCbo.SelectedValue = value.Minute;
            }
            if (_secondCbo != null)
            {
                _secondCbo.SelectedValue = value.Second;
            }
            if (TimeChangedCommand != null)
            {
                TimeChangedCommand.Execute(TimeChangedCommandParamer);
            }
        }
        #endregion
        /// <summary>
        /// 时间值
        /// </summary>
        public DateTime Value
        {
            get { return (DateTime)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            //===============================
            if (_datePicker != null)
            {
                //删除原有事件
                _datePicker.SelectedDateChanged -= DatePickerOnSelectedDateChanged;
            }
            //设置新值
            _datePicker = GetTemplateChild<DatePicker>(PART_DatePicker);
            //===============================
            if (_hourCbo != null)
            {
                //删除原有事件
                _hourCbo.SelectionChanged -= HourCboOnSelectionChanged;
                // The old part is detached and emptied, so a replaced template's controls no
                // longer write into Value.
                _hourCbo.Items.Clear();
            }
            //设置新值
            _hourCbo = GetTemplateChild<ComboBox>(PART_Hour_ComboBox);
            // With the defaults (0:00 and 23:55) this gives hours 0 through 23.
            LoadCboItems(_hourCbo, MaxTime.Hours, MinTime.Hours, _hourFormat);
            //===============================
            if (_minteCbo != null)
            {
                //删除原有事件
                _minteCbo.SelectionChanged -= MinteCboOnSelectionChanged;
                _minteCbo.Items.Clear();
            }
            //设置新值
            _minteCbo = GetTemplateChild<ComboBox>(PART_Minte_ComboBox);
            // This gives twelve items: 0, 5, ..., 55.
            LoadCboItems(_minteCbo, 55, 0, _minteFormat, 5);
            //===============================
            if (_secondCbo != null)
            {
                //删除原有事件
                _secondCbo.SelectionChanged -= SecondCboOnSelectionChanged;
                _secondCbo.Items.Clear();
            }
            //设置新值
            _secondCbo = GetTemplateChild<ComboBox>(PART_Second_ComboBox);
            // This gives six items: 0, 10, ..., 50.
            LoadCboItems(_secondCbo, 50, 0, _secondFormat, 10);

            //初始化
            InitDate();

            //===============================
            _datePicker.SelectedDateChanged += DatePickerOnSelectedDateChanged;
            // These subscriptions, like the date picker's just before, come after InitDate, so the
            // initial selection does not write back into Value.
            _hourCbo.SelectionChanged += HourCboOnSelectionChanged;
            _minteCbo.SelectionChanged += MinteCboOnSelectionChanged;
            _secondCbo.SelectionChanged += SecondCboOnSelectionChanged;
        }

        private void SecondCboOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            // With no selection the current second of Value is kept.
            var second = (int)(_secondCbo.SelectedItem ?? Value.Second);
            var value = Value;
            // InitDate sets SelectedValue, which raises this event again; returning when the
            // second already matches ends that loop.
            if (second == value.Second)
                return;
            // Example: with Value at 10:25:30, picking 40 gives 10:25:40.
            var date = new DateTime(value.Year, value.Month, value.Day, value.Hour, value.Minute, second);
            Value = date;
        }

        private void MinteCboOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            var minte = (int)(_minteCbo.SelectedItem ?? Value.Minute);
            var value = Value;
            // The same guard as in the second handler; with no selection the current minute is
            // kept and nothing changes.
            if (minte == value.Minute)
                return;
            var date = new DateTime(value.Year, value.Month, value.Day, value.Hour, minte, value.Second);
            Value = date;
        }

        private void HourCboOnSelectionChanged(object sender, SelectionChangedEventArgs selectionChangedEventArgs)
        {
            var value = Value;
            // Unlike the minute and second handlers, an empty selection falls back to the first
            // item, which is MinTime.Hours. For example, with MinTime 8:00 and Value at 03:10,
            // this moves Value to 08:10.
            var hour = (int)(_hourCbo.SelectedItem ?? _hourCbo.Items.GetItemAt(0));
            if (value.Hour == hour)
                return;
            var date = new DateTime(value.Year, value.Month, value.Day, hour, value.Minute, value.Second);
            // Example: with MaxTime 23:55 and Value at 09:35:20, picking 23 gives 23:00:00.
            if (hour == MaxTime.Hours)
            {
                date = new DateTime(value.Year, value.Month, value.Day, hour, 0, 0);
            }
            Value = date;
        }

        private void DatePickerOnSelectedDateChanged(object sender, SelectionChangedEventArgs arg)
        {
            var value = Value;
            // A cleared date picker leaves default(DateTime), so Value's date becomes 0001-01-01
            // while its time is kept.
            DateTime date = default(DateTime);
            if (_datePicker.SelectedDate.HasValue)
                date = _datePicker.SelectedDate.Value;
            // Equal Date values already imply equal year and month; any match returns early and
            // leaves Value unchanged.
            if (date.Year == value.Year && date.Month == value.Month && date.Date == value.Date)
                return;
            // Example: picking 2 March with Value at 09:35:20 on any day gives 2 March 09:35:20.
            var dt = new DateTime(date.Year, date.Month, date.Day, value.Hour, value.Minute, value.Second);
            Value = dt;
        }

        /// <summary>
        /// Looks up a named part in the applied template. When the part is missing or of another
        /// type, a new detached instance is returned instead, so later subscriptions and InitDate
        /// never get null.
        /// </summary>
        private T GetTemplateChild<T>(string childName) where T : FrameworkElement, new()
        {
            var child = Template.FindName(childName, this) as T;
            return child ?? new T();
        }

        /// <summary>
        /// Adds boxed ints from minCount to maxCount inclusive, stepping by percent. For example,
        /// (55, 0, 5) adds 0, 5, ..., 55. The selection handlers cast SelectedItem to int and rely
        /// on these items being ints. A null combo box is skipped.
        /// </summary>
        private void LoadCboItems(ComboBox cbo, int maxCount, int minCount, string format, int percent = 1)
        {
            if (cbo == null) return;
            cbo.Items.Clear();
            for (int i = minCount; i <= maxCount; i += percent)
            {
                cbo.Items.Add(i);
            }
        }
    }
}
