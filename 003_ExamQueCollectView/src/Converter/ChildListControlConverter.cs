/*
 * Three one-way converters for the child-question list: a focus flag to border thickness, and the
 * child count to list visibility and to row height. Input of any other type falls to the off value
 * (thin border, collapsed, zero height). ConvertBack throws, so they work only in one-way
 * bindings.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace ExamQueCollect.View.Converter
{
    /// <summary>
    /// 子题项获得焦点（true）时边框加粗
    /// </summary>
    public class ChildListControlConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool && (bool)value ? new Thickness(2) : new Thickness(1);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 有子题（数量大于0）时显示子题列表，否则折叠
    /// </summary>
    public class ChildListControlConverter1 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is int && (int)value > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 子题列表的行高：没有子题时为0，有子题时按比例占满
    /// </summary>
    public class ChildListRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A star height of 1 takes the remaining grid space and 0 hides the row: a count of 3
            // gives 1*, a count of 0 or null gives 0.
            return value is int && (int)value > 0 ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
