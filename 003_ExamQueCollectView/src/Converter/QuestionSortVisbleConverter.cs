/*
 * Shows an element only when the bound value and the converter parameter name the same
 * QuestionSortType member. Every other case hides it.
 */
using System;
using System.Globalization;
using System.Windows;
using ExamQueCollect.Model.Enum;
using System.Windows.Data;

namespace ExamQueCollect.View.Converter
{
    /// <summary>
    /// 题目类型标志显示转化器
    /// </summary>
    public class QuestionSortVisbleConverter : IValueConverter
    {
        /// <summary>
        /// 转换
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Hidden, not Collapsed, keeps the element's layout space in every non-matching case.
            // This includes a null value or parameter and text that names no member.
            var result = Visibility.Hidden;
            if (value == null || parameter == null)
                return result;
            var currentType = QuestionSortType.Custom;//当前的类型
            // Enum.TryParse accepts member names and numeric strings, so an enum value, its name
            // or its number all parse. The Custom initializer is always overwritten by TryParse
            // and is never compared.
            if (!Enum.TryParse(value.ToString(), out currentType))//当前的类型没有找到
                return result;
            var condition = QuestionSortType.Single;
            if (!Enum.TryParse(parameter.ToString(), out condition))//条件类型没有找到
                return result;
            // For example, value "Single" with parameter "Single" gives Visible, and any other
            // parsed pair gives Hidden.
            result = (currentType == condition) ? Visibility.Visible : Visibility.Hidden;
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
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
