/*
 * Draws a day's meetings as a horizontal bar between StartTime and EndTime, with a row of hour
 * labels beneath it, inside the template grid PART_GrdTime. The Loaded event and any change to the
 * times, the meeting list or either style call TimeChange, which rebuilds the whole grid from
 * scratch. GetOrderTimes sorts the meetings and merges overlapping ones into busy sections.
 * GetContinueTimes clips those sections to the visible range and fills the gaps with free
 * sections, and each section becomes a star column weighted by its length in seconds. Hovering a
 * busy section publishes the meetings behind it through ScheduleTimeList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using WelriLix.PlainObject.Meeting;

namespace WelriLix.Ui.Controls.WPF.Controls.Meeting
{
    [TemplatePart(Name = PART_Grid, Type = typeof(Grid))]
    public class MeetingScheduleTime : Control
    {
        private const string PART_Grid = "PART_GrdTime";
        /// <summary>
        /// Set in OnApplyTemplate; until then TimeChange returns without drawing.
        /// </summary>
        private Grid _grdMain;

        #region Constructors

        static MeetingScheduleTime()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MeetingScheduleTime), new FrameworkPropertyMetadata(typeof(MeetingScheduleTime)));
        }

        #endregion Constructors

        #region Dependency property

        /// <summary>
        /// Defaults give a visible range of 08:00 to 21:00.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty = DependencyProperty.Register(
            "StartTime",
            typeof(TimeSpan),
            typeof(MeetingScheduleTime),
            new PropertyMetadata(new TimeSpan(8, 0, 0), TimePropertyChangedCallback));

        public static readonly DependencyProperty EndTimeProperty = DependencyProperty.Register(
            "EndTime",
            typeof(TimeSpan),
            typeof(MeetingScheduleTime),
            new PropertyMetadata(new TimeSpan(21, 0, 0), TimePropertyChangedCallback));

        public static readonly DependencyProperty ScheduleTimesProperty = DependencyProperty.Register(
            "ScheduleTimes",
            typeof(IEnumerable<MeetingScheduleTimeInfo>),
            typeof(MeetingScheduleTime),
            new PropertyMetadata(null, TimePropertyChangedCallback));

        public static readonly DependencyProperty ScheduleTimeStyleProperty = DependencyProperty.Register(
            "ScheduleTimeStyle",
            typeof(Style),
            typeof(MeetingScheduleTime),
            new PropertyMetadata(null, TimePropertyChangedCallback));

        public static readonly DependencyProperty FreeTimeStyleProperty = DependencyProperty.Register(
            "FreeTimeStyle",
            typeof(Style),
            typeof(MeetingScheduleTime),
            new PropertyMetadata(null, TimePropertyChangedCallback));

        /// <summary>
        /// Has no change callback: the control writes this value itself when a busy section is
        /// hovered, so setting it never triggers a redraw.
        /// </summary>
        public static readonly DependencyProperty ScheduleTimeListProperty = DependencyProperty.Register(
            "ScheduleTimeList",
            typeof(object),
            typeof(MeetingScheduleTime),
            new PropertyMetadata(null, null));

        /// <summary>
        /// Shared by the five input properties, so any of them causes a full rebuild.
        /// </summary>
        private static void TimePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as MeetingScheduleTime;

            if (control == null)
            {
                return;
            }

            control.TimeChange();
        }

        public object ScheduleTimeList
        {
            get { return this.GetValue(ScheduleTimeListProperty); }
            set { this.SetValue(ScheduleTimeListProperty, value); }
        }

        public Style ScheduleTimeStyle
        {
            get { return (Style)this.GetValue(ScheduleTimeStyleProperty); }
            set { this.SetValue(ScheduleTimeStyleProperty, value); }
        }

        public Style FreeTimeStyle
        {
            get { return (Style)this.GetValue(FreeTimeStyleProperty); }
            set { this.SetValue(FreeTimeStyleProperty, value); }
        }

        public IEnumerable<MeetingScheduleTimeInfo> ScheduleTimes
        {
            get { return (IEnumerable<MeetingScheduleTimeInfo>)this.GetValue(ScheduleTimesProperty); }
            set { this.SetValue(ScheduleTimesProperty, value); }
        }

        public TimeSpan EndTime
        {
            get { return (TimeSpan)this.GetValue(EndTimeProperty); }
            set { this.SetValue(EndTimeProperty, value); }
        }

        public TimeSpan StartTime
        {
            get { return (TimeSpan)this.GetValue(StartTimeProperty); }
            set { this.SetValue(StartTimeProperty, value); }
        }

        #endregion Dependency property

        public MeetingScheduleTime()
        {
            this.Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            TimeChange();
        }

        private void TimeChange()
        {
            // Properties set from XAML or bindings can change before load; OnLoaded repeats the
            // call, so nothing is lost by skipping here.
            if (!this.IsLoaded)
            {
                return;
            }
            var grd = this._grdMain;

            if (grd == null)
            {
                return;
            }
            var scheduleTimes = this.GetOrderTimes();
            var continueTime = this.GetContinueTimes(scheduleTimes).ToList();

            // Clearing also drops the previous borders and their hover handlers, so repeated
            // rebuilds do not stack elements.
            grd.Children.Clear();
            grd.RowDefinitions.Clear();
            // Row 0 sizes to the bar's content; row 1 takes the remaining height for the labels.
            grd.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
            grd.RowDefinitions.Add(new RowDefinition());
            var timeGrid = new Grid();
            grd.Children.Add(timeGrid);
            Grid.SetRow(timeGrid, 0);
            timeGrid.ColumnDefinitions.Clear();
            var columnIndex = 0;
            var brdBg = new Border();
            timeGrid.Children.Add(brdBg);
            if (this.FreeTimeStyle != null)
            {
                brdBg.Style = this.FreeTimeStyle;
            }
            else
            {
                brdBg.Background = new SolidColorBrush(Colors.Gray);
            }
            Grid.SetColumn(brdBg, 0);
            // Grid clamps a span larger than the column count, so this border sits behind up to
            // 100 section columns and shows as the free colour wherever no busy border covers it.
            Grid.SetColumnSpan(brdBg, 100);
            foreach (var keyPair in continueTime)
            {
                var span = keyPair.EndTime;
                span = span.Subtract(keyPair.StartTime);
                var spanSecond = span.TotalSeconds;

                var columnDefinition = new ColumnDefinition();
                // Widths are relative. For example, a busy section from 09:00 to 12:00 weighs
                // 10800 against a free one from 14:00 to 21:00 at 25200, so the free one is drawn
                // about 2.3 times wider.
                columnDefinition.Width = new GridLength(spanSecond, GridUnitType.Star);
                timeGrid.ColumnDefinitions.Add(columnDefinition);

                // Free sections still get a column to keep the proportions, but no border of their
                // own.
                if (keyPair.IsSchedule)
                {
                    var brd = new Border();
                    if (this.ScheduleTimeStyle != null)
                    {
                        brd.Style = this.ScheduleTimeStyle;
                    }
                    else
                    {
                        brd.Background = new SolidColorBrush(Colors.Aqua);
                    }
                    // The foreach variable is fresh per iteration, so each border reports its own
                    // section's meetings. The value stays at the last hovered section, because
                    // nothing here resets it.
                    brd.MouseEnter += (sender, args) =>
                    {
                        this.ScheduleTimeList = keyPair.TimeInfos.Select(m => (object)m.MeetingInfo).ToList();
                    };
                    timeGrid.Children.Add(brd);
                    Grid.SetColumn(brd, columnIndex);
                }

                columnIndex++;
            }

            var timeLineGrid = new Grid();
            timeLineGrid.Margin = new Thickness(0, 0, 0, 0);
            columnIndex = 0;
            var times = this.GetTimeLine().ToList();

            // Each label gets an auto column and is followed by a star gap column. The labels are
            // therefore spread evenly across the width, not in proportion to the time between
            // them.
            for (var i = 0; i < times.Count; i++)
            {
                var timeColumnDefinition = new ColumnDefinition();
                timeColumnDefinition.Width = new GridLength(0, GridUnitType.Auto);
                timeLineGrid.ColumnDefinitions.Add(timeColumnDefinition);
                var txt = new TextBlock();
                txt.Margin = new Thickness(0);
                txt.Padding = new Thickness(0);
                txt.Foreground = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#949494"));
                txt.Text = string.Format("{0:00}:{1:00}", times[i].Hours, times[i].Minutes);
                timeLineGrid.Children.Add(txt);
                Grid.SetColumn(txt, columnIndex++);

                // No gap column after the last label, so the row ends on the EndTime label.
                if (i == times.Count - 1)
                {
                    break;
                }

                var emptyColumnDefinition = new ColumnDefinition();
                timeLineGrid.ColumnDefinitions.Add(emptyColumnDefinition);
                columnIndex++;
            }
            grd.Children.Add(timeLineGrid);
            Grid.SetRow(timeLineGrid, 1);
        }

        /// <summary>
        /// Pairs neighbouring timeline points. For example, 08:30, 09:00 and 10:00 give (08:30,
        /// 09:00) and (09:00, 10:00); fewer than two points give nothing.
        /// </summary>
        private IEnumerable<KeyValuePair<TimeSpan, TimeSpan>> GetTimeLineArea()
        {
            TimeSpan? range = null;

            foreach (var current in this.GetTimeLine())
            {
                if (range == null)
                {
                    range = current;
                    continue;
                }

                yield return new KeyValuePair<TimeSpan, TimeSpan>(range.Value, current);
                range = current;
            }
        }

        /// <summary>
        /// Yields StartTime, then each following whole hour, then EndTime. For example, 08:30 to
        /// 10:15 gives 08:30, 09:00, 10:00 and 10:15. If StartTime is not below EndTime, only
        /// StartTime is yielded.
        /// </summary>
        private IEnumerable<TimeSpan> GetTimeLine()
        {
            var startTime = this.StartTime;
            var current = startTime;
            yield return current;
            while (current < this.EndTime)
            {
                // Uses Hours alone, so the minutes drop and the next point is always on the hour.
                var hour = current.Hours + 1;
                var next = new TimeSpan(hour, 0, 0);
                if (next > this.EndTime)
                {
                    next = this.EndTime;
                }

                current = next;
                yield return current;
            }
        }

        /// <summary>
        /// Turns the merged busy sections into an unbroken run covering StartTime to EndTime. For
        /// example, with 08:00 to 21:00 and busy 09:00–12:00 and 13:00–14:00, it yields free
        /// 08:00–09:00, busy 09:00–12:00, free 12:00–13:00, busy 13:00–14:00 and free 14:00–21:00.
        /// </summary>
        private IEnumerable<SectionTimeInfo> GetContinueTimes(IEnumerable<SectionTimeInfo> scheduleTimes)
        {
            var startTime = this.StartTime;
            var endTime = this.EndTime;
            var times = scheduleTimes.Where(this.IsSchedule);

            SectionTimeInfo old = null;

            foreach (var time in times)
            {
                if (old == null)
                {
                    // A first section that begins at or before the range start is clipped to it.
                    // This changes only the SectionTimeInfo copy, never the caller's
                    // MeetingScheduleTimeInfo.
                    if (time.StartTime <= startTime)
                    {
                        old = time;
                        old.StartTime = startTime;
                        continue;
                    }

                    yield return new SectionTimeInfo(startTime, time.StartTime);
                    old = time;
                    continue;
                }

                // A section is yielded only once the next one is known, so the free gap can be
                // placed between them. GetOrderTimes leaves a strictly positive gap between merged
                // sections, so this free section is never empty.
                yield return old;
                yield return new SectionTimeInfo(old.EndTime, time.StartTime);

                old = time;
            }

            // No busy section overlaps the range, so the whole bar is a single free section.
            if (old == null)
            {
                yield return new SectionTimeInfo(startTime, endTime);
                yield break;
            }

            // The last section is clipped to EndTime. No trailing free section is added, because
            // none would remain.
            if (old.EndTime >= endTime)
            {
                old.EndTime = endTime;
                yield return old;
                yield break;
            }

            yield return old;
            yield return new SectionTimeInfo(old.EndTime, endTime);
        }

        /// <summary>
        /// Sorts by StartTime and merges meetings that overlap or touch. For example, 09:00–10:00,
        /// 09:30–11:00, 11:00–12:00 and 13:00–14:00 give 09:00–12:00 holding three meetings, then
        /// 13:00–14:00. A null or empty list yields nothing.
        /// </summary>
        private IEnumerable<SectionTimeInfo> GetOrderTimes()
        {
            if (this.ScheduleTimes == null || !this.ScheduleTimes.Any())
            {
                yield break;
            }

            SectionTimeInfo old = null;

            foreach (var info in this.ScheduleTimes.OrderBy(m => m.StartTime))
            {
                if (old == null)
                {
                    old = new SectionTimeInfo(info);
                    continue;
                }

                // Strict comparison: a meeting starting exactly when the current section ends is
                // merged into it rather than split off.
                if (old.EndTime < info.StartTime)
                {
                    yield return old;
                    old = new SectionTimeInfo(info);
                    continue;
                }

                // A meeting wholly inside the current section is recorded without extending the
                // section's end.
                if (info.EndTime > old.EndTime)
                {
                    old.EndTime = info.EndTime;
                    old.TimeInfos.Add(info);
                }
                else
                {
                    old.TimeInfos.Add(info);
                }
            }

            // Not null here, because the list was checked to be non-empty.
            yield return old;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            this._grdMain = this.GetTemplateChild<Grid>(PART_Grid);
        }

        /// <summary>
        /// Hides the base lookup. It falls back to a new, detached instance, so _grdMain is never
        /// null after the template is applied; a detached grid is not shown, so anything drawn into
        /// it stays invisible.
        /// </summary>
        private new T GetTemplateChild<T>(string childName) where T : FrameworkElement, new()
        {
            var res = Template.FindName(childName, this) as T;
            if (res == null)
            {
                res = new T();
            }
            return res;
        }

        /// <summary>
        /// Open-interval overlap test: a section that only touches StartTime or EndTime counts as
        /// outside the range.
        /// </summary>
        private bool IsSchedule(SectionTimeInfo keyPair)
        {
            if (keyPair.EndTime <= this.StartTime)
            {
                return false;
            }

            if (keyPair.StartTime >= this.EndTime)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// One stretch of the bar, either busy with the meetings merged into it or free with an
        /// empty list.
        /// </summary>
        private class SectionTimeInfo
        {
            public bool IsSchedule { get; set; }

            public TimeSpan StartTime { get; set; }

            public TimeSpan EndTime { get; set; }

            public IList<MeetingScheduleTimeInfo> TimeInfos { get; set; }

            /// <summary>
            /// Starts a busy section from one meeting; GetOrderTimes widens it as more meetings
            /// merge in.
            /// </summary>
            public SectionTimeInfo(MeetingScheduleTimeInfo timeInfo)
            {
                this.IsSchedule = true;
                this.StartTime = timeInfo.StartTime;
                this.EndTime = timeInfo.EndTime;
                this.TimeInfos = new List<MeetingScheduleTimeInfo>()
                {
                    timeInfo
                };
            }

            /// <summary>
            /// Builds a free gap section with no meetings.
            /// </summary>
            public SectionTimeInfo(TimeSpan startTime, TimeSpan endTime)
            {
                this.IsSchedule = false;
                this.StartTime = startTime;
                this.EndTime = endTime;
                this.TimeInfos = new List<MeetingScheduleTimeInfo>();
            }
        }
    }
}
