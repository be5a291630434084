/*
 * Describes one day cell in a date strip: a bindable item with the day, its cell size, and flags
 * for today, selection, current month and whether the day can still be picked. CreateDateModel
 * computes those flags from a reference "now" and a selected date. IsNow and IsSelected raise
 * change notification through the base Set, so they can be refreshed in place on existing items.
 */
using System;
using WelriLix.ViewModels.Common;

namespace WelriLix.Views.Meeting.MeetingDate
{
    public class DateModel : CommonModelBase
    {
        private bool _isNow;
        private bool _isSelected;

        public double Width { get; set; }

        public double Height { get; set; }
        public DateTime DateTime { get; set; }
        public bool IsValid { get; set; }

        public int DayOfMonth => DateTime.Day;

        public bool IsNow
        {
            get { return _isNow; }
            set { Set(() => IsNow, ref _isNow, value); }
		}

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(() => IsSelected, ref _isSelected, value); }
		}

        public bool IsCurMonth { get; set; }

        public static DateModel CreateDateModel(double width, double height, DateTime now, DateTime date, DateTime selectDate, bool isCurMonth)
        {
            return new DateModel
            {
                DateTime = date,
                Width = width,
                Height = height,
                IsNow = IsDateEqual(date, now),
                IsSelected = IsDateEqual(date, selectDate),
                IsValid = GetDateIsValid(date, now),
                IsCurMonth = isCurMonth
            };
        }

        /// <summary>
        /// Compares calendar days only and ignores time of day: 5 March 09:00 and 5 March 18:30 of
        /// one year are equal because Year and DayOfYear match.
        /// </summary>
        public static bool IsDateEqual(DateTime date1, DateTime date2)
        {
            return date1.Year == date2.Year && date1.DayOfYear == date2.DayOfYear;
        }

        /// <summary>
        /// A day is valid when it is today or later, compared by year and then by day of year; with
        /// now on 10 June, 9 June of that year gives false and 10 June gives true.
        /// </summary>
        private static bool GetDateIsValid(DateTime date, DateTime now)
        {
            if (date.Year < now.Year)
            {
                return false;
            }
            if (date.Year > now.Year)
            {
                return true;
            }
            return date.DayOfYear >= now.DayOfYear;
        }
    }
}
