/*
 * Turns a LiveStartTimeType into true when it equals the parameter; converting back yields the
 * parameter only for true.
 */
using System;
using System.Windows.Data;
using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.Common.Converter.Live
{
    public class LiveStartTimeTypeToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Both casts unbox, so value and parameter must be boxed LiveStartTimeType values, not
            // strings.
            return (LiveStartTimeType)value == (LiveStartTimeType)parameter;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // For false, null is returned instead of a start time type.
            if (!(bool)value)
                return null;

            return (LiveStartTimeType)parameter;
        }
    }
}
