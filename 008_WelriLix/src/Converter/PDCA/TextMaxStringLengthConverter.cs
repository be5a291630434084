/*
 * WPF value converter that cuts a value's text to MaxLength characters and appends "..."; null or
 * empty text becomes an empty string, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace WelriLix.Converter.PDCA
{
    public class TextMaxStringLengthConverter : IValueConverter
    {
        public int MaxLength { get; set; }
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var temp = string.Empty;
            if (value != null && !string.IsNullOrEmpty(value.ToString()))
            {
                // A MaxLength of zero or less disables cutting. With MaxLength 5, "abcdefgh"
                // becomes "abcde...", so output is at most MaxLength + 3 characters.
                if (MaxLength > 0 && value.ToString().Length > MaxLength)
                {
                    temp = value.ToString().Substring(0, MaxLength) + "...";
                }
                else
                {
                    temp = value.ToString();
                }
            }
            return temp;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members
    }
}
