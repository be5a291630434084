/*
 * Shows one month as a six-week grid of days for picking a meeting date. The month on display is
 * kept in _year and _month. LoadDate resets them to the month of SelectDate, while the previous
 * and next buttons move them by one month. Both paths call SetDate, which rebuilds the grid, the
 * month label and the previous button's enabled state. Picking a valid day writes SelectDate,
 * whose change callback reloads the grid, and then runs SelectDateCommand.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelriLix.Views.Meeting.MeetingDate
{
   /// <summary>
    /// SelectMeetingDateControl.xaml 的交互逻辑
    /// </summary>
    public partial class SelectMeetingDateControl
    {
        #region 属性

        /// <summary>
        /// 选择会议日期
        /// </summary>
        public static readonly DependencyProperty SelectDateCommandProperty =
            DependencyProperty.Register("SelectDateCommand", typeof(ICommand),
              typeof(SelectMeetingDateControl), new PropertyMetadata(null));

        /// <summary>
        /// 选中的日期
        /// </summary>
        public static readonly DependencyProperty SelectDateProperty = DependencyProperty.Register(
            "SelectDate",
               typeof(DateTime), typeof(SelectMeetingDateControl),
            new PropertyMetadata(DateTime.Now, SelectDatePropertyChangedCallback));

        #endregion

        /// <summary>
        /// The month on display can differ from SelectDate's month after the user pages through
        /// months.
        /// </summary>
        private int _year;
        private int _month;

        public SelectMeetingDateControl()
        {
            InitializeComponent();

            Loaded += SelectMeetingDateControl_Loaded;
        }
        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // The grid items are built from the measured Cl.ActualWidth and Rl.ActualHeight, so a
            // resize rebuilds them.
            LoadDate();
        }
        #region Property
        /// <summary>
        /// 选择日期的命令事件
        /// </summary>
        public ICommand SelectDateCommand
        {
            get { return (ICommand) GetValue(SelectDateCommandProperty); }
            set { SetValue(SelectDateCommandProperty, value); }
        }

        private static void SelectDatePropertyChangedCallback(DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var c = d as SelectMeetingDateControl;
            if (c == null)
            {
                return;
            }
            c.LoadDate();
        }

        /// <summary>
        /// 选择的时间
        /// </summary>
        public DateTime SelectDate
        {
            get { return (DateTime) GetValue(SelectDateProperty); }
            set { SetValue(SelectDateProperty, value); }
        }
        #endregion

        private void SelectMeetingDateControl_Loaded(object sender, RoutedEventArgs e)
        {
            LoadDate();
        }

        /// <summary>
        /// 加载当前日期
        /// </summary>
        private void LoadDate()
        {
            if (!IsLoaded)
            {
                return;
            }
            // Before layout gives Cl a width the build is skipped, and OnRenderSizeChanged retries
            // it later.
            if (Cl.ActualWidth <= 0)
            {
                return;
            }
            _year = SelectDate.Year;
            _month = SelectDate.Month;
            SetDate();
        }

        /// <summary>
        /// 设置时间
        /// </summary>
        private void SetDate()
        {
            var nowTemp = DateTime.Now;
            LvDate.ItemsSource = GetDateModels(nowTemp, _year, _month);
            // Paging back stops at the current month: while it is shown, neither condition holds
            // and the button is disabled, whereas any later month of this year, or any later year,
            // enables it.
            BtnPre.IsEnabled = _year > nowTemp.Year || (_year == nowTemp.Year && _month > nowTemp.Month);
            TbMonth.Text = _month.ToString();
        }

        /// <summary>
        /// 获取日期数据模型
        /// </summary>
        /// <param name="now"></param>
        /// <param name="year"></param>
        /// <param name="month"></param>
        /// <returns></returns>
        private IEnumerable<DateModel> GetDateModels(DateTime now, int year, int month)
        {
            var selectedDate = SelectDate;
            var firstDay = new DateTime(year, month, 1);
            // DayOfWeek counts Sunday as 0, so this steps back to the Sunday on or before the 1st;
            // for example, a month starting on a Wednesday (3) begins the grid three days earlier.
            var fD = firstDay.AddDays((int) firstDay.DayOfWeek*-1);
            // Forty-two cells make six weeks, which is enough for any month; days from
            // neighbouring months are passed false as the last argument.
            for (int i = 0; i < 42; i++)
            {
                var item = fD.AddDays(i);
                yield return DateModel.CreateDateModel(Cl.ActualWidth, Rl.ActualHeight, now, item, selectedDate,
                    item.Year == year && item.Month == month);
            }
        }

        private void LvDate_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var model = LvDate.SelectedItem as DateModel;
            if (model == null)
            {
                return;
            }
            // Items that are not valid are ignored and leave SelectDate unchanged.
            if (!model.IsValid)
            {
                return;
            }
            // Setting SelectDate fires the change callback, which moves the display to the picked
            // day's month before the command runs.
            SelectDate = model.DateTime;
             SelectDateCommand?.Execute(null);
        }

        private void BtnPre_OnClick(object sender, RoutedEventArgs e)
        {
            // Stepping from the 1st avoids day overflow, and January steps back into December of
            // the previous year.
            var dateTime = (new DateTime(_year, _month, 1)).AddMonths(-1);
            _year = dateTime.Year;
            _month = dateTime.Month;
            SetDate();
        }

        private void BtnNext_OnClick(object sender, RoutedEventArgs e)
        {
            var dateTime = (new DateTime(_year, _month, 1)).AddMonths(1);
            _year = dateTime.Year;
            _month = dateTime.Month;
            SetDate();
        }
    }
}
