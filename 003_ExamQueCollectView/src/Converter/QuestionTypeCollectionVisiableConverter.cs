/*
 * Shows an element only for the question types named in the converter parameter; a
 * non-QuestionType value or a missing parameter collapses it.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ExamQueCollect.Model.Enum;

namespace ExamQueCollect.View.Converter
{
    /// <summary>
    /// 题型在参数列出的题型中（如"Single,Multi"）时显示，否则折叠
    /// </summary>
    public class QuestionTypeCollectionVisiableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(value is QuestionType) || parameter == null)
                return Visibility.Collapsed;
            var type = (QuestionType)value;
            // For example, the parameter "Single, Multi" splits and trims to Single and Multi;
            // each name is parsed case-sensitively, and names that don't parse are ignored.
            var isContain = parameter.ToString().Split(',')
                .Select(m => m.Trim())
                .Any(m => { QuestionType item; return Enum.TryParse(m, out item) && item == type; });
            return isContain ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
