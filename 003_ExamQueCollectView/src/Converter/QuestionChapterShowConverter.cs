/*
 * Turns a bound question or tree node into the chapter text shown for it. A QuestionInfo is first
 * mapped to its tree node through GetTreeNodeItem, a TreeNodeInfo is used as it is, and the text
 * comes from TreeNodeHelper.GetChatperShowStr. Any other value, including null, yields the
 * converter parameter as a string, or an empty string when no parameter is set.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using ExamQueCollect.Model.Common;
using ExamQueCollect.Model.Enum;
using ExamQueCollect.ViewModel.CommonModels.Extension;
using ExamQueCollect.ViewModel.Common;

namespace ExamQueCollect.View.Converter
{
    /// <summary>
    /// 题目章节显示转化器
    /// </summary>
    public class QuestionChapterShowConverter : IValueConverter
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
            TreeNodeInfo node = null;
            // QuestionInfo is tested first. If GetTreeNodeItem returns null, node stays null and
            // the fallback text is returned.
            if (value is QuestionInfo)
            {
                node = (value as QuestionInfo).GetTreeNodeItem();
            }
            else if (value is TreeNodeInfo)
            {
                node = value as TreeNodeInfo;
            }
            // The fallback is computed up front but used only when no node was found. For example,
            // a value of 42 with the parameter "-" returns "-".
            var shows = parameter == null ? String.Empty : parameter.ToString();
            if (node != null)
                return TreeNodeHelper.GetChatperShowStr(node);
                    return shows;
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
