using System;
using System.Globalization;
using System.Windows.Data;

namespace ExamQueCollect.View.Converter
{
    /// <summary>
    /// 相等比较转化流转
    /// </summary>
    public class EqualToBoolConverter : IValueConverter
    {
        public EqualToBoolConverter()
        {
            IsReserve = false;
        }

        /// <summary>
        /// 获取或设置 是否反转
        /// </summary>
        public bool IsReserve { get; set; }

        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value,
            Type targetType,
            object parameter, CultureInfo culture)
        {
            var result = false;
            // Two nulls count as equal, one null against a value is unequal, and value.Equals is
            // only called when both are set.
            if (value == null && parameter == null)
                result = true;
            else if (value != null && parameter != null)
                result = value.Equals(parameter);
            else
                result = false;
            // IsReserve flips the result after the comparison, so a null against a value yields
            // true when reversed.
            if (IsReserve)
                result = !result;
            return result;
        }

        /// <summary>
        /// 回转
        /// </summary>
        /// <param name="value">当前值</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value,
            Type targetType,
            object parameter, CultureInfo culture)
        {
            // The source receives the parameter only when the control state means equal.
            if (value is bool && (bool)value != IsReserve)
                return parameter;
            return Binding.DoNothing;
        }
    }
}
