/*
 * Supplies tooltip text only when the bound text is longer than MaxLength, the same limit the
 * truncating text converter uses; shorter text gives null, so no tooltip appears.
 */
using System;
using System.Windows.Data;

namespace WelriLix.mvc.Common.Converter.AppCenter
{
    /// <summary>
    /// 默认toolTip文本处理
    /// </summary>
    public class ShortcutToolTipShowConverter : IValueConverter
    {
        /// <summary>
        /// 最大长度
        /// </summary>
        public int MaxLength { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var s = value.ToString();
            // At exactly MaxLength characters the text is shown whole, so null is returned.
            if (s.Length <= MaxLength)
                return null;
            return s;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
