/*
 * Shortens bound text to MaxLength characters followed by an ellipsis for display; converting back
 * is not supported.
 */
using System;
using System.Windows.Data;

namespace WelriLix.mvc.Common.Converter.AppCenter
{
    /// <summary>
    /// 默认显示文本处理
    /// </summary>
    public class ShortcutTextShowConverter : IValueConverter
    {
        public int MaxLength { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = value.ToString();
            // With MaxLength 4, "Calendar" becomes "Cale..."; text of 4 or fewer characters comes
            // back unchanged.
            if (s.Length > MaxLength)
                s = s.Substring(0, MaxLength) + "...";
            return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
