/*
 * Shows a seven-day strip that starts at the selected date, with a header text for that date, and
 * turns a click on a current or future day into a new SelectDate followed by SelectDateCommand.
 * Loading, resizing and every SelectDate change all go through LoadDate. If the selected day is
 * still in the strip, LoadDate refreshes the today and selected flags on the existing items;
 * otherwise it rebuilds the strip through ReLoadDate. Cell sizes come from the Cl and Rl layout
 * elements, so nothing is built until the control is loaded and Cl has a positive width.
 */
using WelriLix.Common.Extend;
using WelriLix.ViewModels.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WelriLix.Views.Meeting.MeetingDate
{
    /// <summary>
    /// ShowMeetingDateControl.xaml 的交互逻辑
    /// </summary>
    public partial class ShowMeetingDateControl : UserControl
    {
        /// <summary>
        /// The default is DateTime.Now at the time of registration; every change runs LoadDate
        /// through the callback.
        /// </summary>
        public static readonly DependencyProperty SelectDateProperty = DependencyProperty.Register(
            "SelectDate", typeof(DateTime), typeof(ShowMeetingDateControl), new PropertyMetadata(DateTime.Now, SelectDatePropertyChangedCallback));

        public static readonly DependencyProperty SelectDateCommandProperty = DependencyProperty.Register(
            "SelectDateCommand", typeof(ICommand), typeof(ShowMeetingDateControl), new PropertyMetadata(default(ICommand)));

        public static readonly DependencyProperty MoreDateCommandProperty = DependencyProperty.Register(
            "MoreDateCommand", typeof(ICommand), typeof(ShowMeetingDateControl), new PropertyMetadata(default(ICommand)));

        /// <summary>
        /// Holds the seven items bound to LvDate; it stays null until the first rebuild.
        /// </summary>
        private List<DateModel> lstModel;

        public ShowMeetingDateControl()
        {
            this.InitializeComponent();
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            LoadDate();
        }

		/// <summary>
		/// Reloading on resize covers the case where Cl had no width yet when Loaded fired.
		/// </summary>
		protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
		{
            base.OnRenderSizeChanged(sizeInfo);
            LoadDate();
        }

		/// <summary>
		/// The property is registered only for this type, so d is always a ShowMeetingDateControl.
		/// </summary>
		private static void SelectDatePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as ShowMeetingDateControl).LoadDate();
        }

        public ICommand SelectDateCommand
        {
            get { return (ICommand)GetValue(SelectDateCommandProperty); }
            set { SetValue(SelectDateCommandProperty, value); }
        }

        public ICommand MoreDateCommand
        {
            get { return (ICommand)GetValue(MoreDateCommandProperty); }
            set { SetValue(MoreDateCommandProperty, value); }
        }

        public DateTime SelectDate
        {
            get { return (DateTime)GetValue(SelectDateProperty); }
            set { SetValue(SelectDateProperty, value); }
        }

        /// <summary>
        /// Suppose the strip shows 10–16 May. Selecting 12 May only moves the flags, while
        /// selecting 20 May finds no matching item and rebuilds the strip from 20 May.
        /// </summary>
        private void LoadDate()
        {
            if (!IsLoaded)
            {
                return;
            }
            if (Cl.ActualWidth <= 0)
            {
                return;
            }
            // The header is updated on every pass, even when the items are kept.
            TbDate.Text = GetDayStr(SelectDate);
            if (lstModel != null)
            {
                bool isExitDate = false;
                DateTime now = DateTime.Now;
                foreach (var item in lstModel)
                {
                    item.IsNow = DateModel.IsDateEqual(item.DateTime, now);
                    item.IsSelected = DateModel.IsDateEqual(item.DateTime, SelectDate);
                    if (item.IsSelected)
                    {
                        isExitDate = true;
                    }
                }
                if (isExitDate)
                {
                    return;
                }
            }

            ReLoadDate();
        }

        private string GetDayStr(DateTime dt)
        {
            return $"{dt.Month}月{dt.Day}日 周{dt.GetWeekDayChinese()}";
        }

        /// <summary>
        /// Builds the strip from midnight of the selected day through the six following days, and
        /// writes weekday names into TbWeek1..TbWeek7. IsCurMonth marks the days still in the
        /// selected month: a strip starting 29 Jan gives true for 29–31 Jan and false for 1–4 Feb.
        /// </summary>
        private void ReLoadDate()
        {
            DateTime selectdate = SelectDate;
            DateTime now = DateTime.Now;
            DateTime beginDate = new DateTime(selectdate.Year, selectdate.Month, selectdate.Day);
            lstModel = new List<DateModel>();
            for (int i = 0; i < 7; i++)
            {
                DateTime temp = beginDate.AddDays(i);
                string day = temp.GetWeekDayChinese();
                GetControl<TextBlock>($"TbWeek{i + 1}").Text = day;
                DateModel model = DateModel.CreateDateModel(Cl.ActualWidth, Rl.ActualHeight, now, temp, selectdate, temp.Year == selectdate.Year && temp.Month == selectdate.Month);
                lstModel.Add(model);
            }
            LvDate.ItemsSource = lstModel;
        }

        private void BtnMoreDate_OnClick(object sender, RoutedEventArgs e)
        {
            MoreDateCommand?.Execute(null);
        }

        /// <summary>
        /// Looks the name up in Grd's name scope; the result is null when the name is missing or
        /// the element is not a T.
        /// </summary>
        private T GetControl<T>(string name) where T : DependencyObject
        {
            return Grd.FindName(name) as T;
        }

        /// <summary>
        /// Past days, where IsValid is false, are ignored. Setting SelectDate runs LoadDate through
        /// the property callback before the command executes, so the strip already shows the new
        /// selection when SelectDateCommand runs.
        /// </summary>
        private void LvDate_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            DateModel model = LvDate.SelectedItem as DateModel;
            if (model == null)
            {
                return;
            }
            if (!model.IsValid)
            {
                return;
            }

			SelectDate = model.DateTime;
            SelectDateCommand?.Execute(null);
        }
    }
}
