/*
 * Combines several bound values into one result that is true only when each value maps to IsCheck.
 * Each value is first turned into a bool by GetValue. Type then decides whether the result comes
 * back as Visible/Collapsed or as the bool itself. Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace WelriLix.mvc.Common.Converter
{
    /// <summary>
    /// 转换为Visibility
    /// </summary>
    public class AllBoolToVisibility : IMultiValueConverter
    {
        /// <summary>
        /// 判断值
        /// </summary>
        public bool IsCheck { get; set; }

        /// <summary>
        /// 0-Visibility,1-bool
        /// </summary>
        public int Type { get; set; }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="values"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Stays null when values is empty, so an empty binding list gives false (Collapsed)
            // rather than true.
            bool? isScuess = null;
            foreach (var value in values)
            {
                // The first mismatch ends the loop. For example, with IsCheck true and values {1,
                // "False"}, the second value maps to false, so the result is false.
                if (GetValue(value) != IsCheck)
                {
                    isScuess = false;
                    break;
                }
                else
                {
                    isScuess = true;
                }
            }

            var isTrue = isScuess == true;
            // Any Type other than 0 returns the plain bool.
            if (Type == 0)
            {
                return isTrue ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                return isTrue;
            }
        }

        bool GetValue(object value)
        {
            bool isTrue = false;

            if (value != null)
            {
                // Only boxed int is treated as a number, so 0 and negative ints give false.
                if (value is int)
                {
                    isTrue = (int)value > 0;
                }
                else
                {
                    // TryParse leaves false on failure. "True" gives true, but "abc" or a boxed
                    // long 5 (text "5") gives false.
                    bool.TryParse(value.ToString(), out isTrue);
                }
            }

            return isTrue;
        } 

        /// <summary>
        /// 回退
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetTypes"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
