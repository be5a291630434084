/*
 * Reports whether the bound value equals the converter parameter, with IsReserve inverting the
 * result; converting back just returns the parameter.
 */
using System;
using System.Windows.Data;
namespace WelriLix.mvc.Common.Converter
{
    /// <summary>
    /// 值与参数是否相等转换为布尔值
    /// </summary>
    public class EqualToBoolConverter : IValueConverter
    {
        /// <summary>
        /// 获取一个表明在 value 等于 parameter 时是否返回 False 的值。
        /// </summary>
        public EqualToBoolConverter()
        {
            IsReserve = false;
        }
        public bool IsReserve { get; set; }

        #region IValueConverter
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool retBool = false;
            // Two nulls count as equal; a null on one side only counts as unequal.
            if (value == null && parameter == null)
            {
                retBool = true;
            }
            else if (value != null && parameter != null)
            {
                // This uses the value's own Equals, so a boxed int 1 and the XAML string "1" are
                // unequal; the parameter's type must match the value's.
                retBool = value.Equals(parameter);
            }
            else
            {
                retBool = false;
            }
            if (IsReserve)
            {
                retBool = !retBool;
            }
            return retBool;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The parameter is returned whatever bool comes back, true or false.
            return parameter;
        }
        #endregion
    }

}
