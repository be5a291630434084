/*
 * Computes the left margin of a TreeViewItem from how deeply it is nested, for use as a one-way
 * WPF binding converter. Convert calls GetDepth on the item. GetDepth counts the TreeViewItem
 * ancestors above it by calling GetAncestor repeatedly, and GetAncestor walks visual-tree parent
 * links until it finds a match or reaches the root. The result is MarginLeft plus Indent times
 * that depth, set on the left side only. Converting back is not supported.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace WelriLix
{
    /// <summary>
    /// TreeViewItem缩进转换器
    /// </summary>
    [ValueConversion(typeof(TreeViewItem), typeof(Thickness))]
    public sealed class IndentConverter : IValueConverter
    {
        #region Public Properties

        /// <summary>
        /// 获取或设置每级缩进值
        /// </summary>
        public double Indent
        {
            get;
            set;
        }

        /// <summary>
        /// 获取或设置左边距
        /// </summary>
        public double MarginLeft
        {
            get;
            set;
        }

        #endregion Public Properties

        #region IValueConverter Members

        /// <summary>
        /// 此转换器会将源项的深度乘以指定缩进值，再加上左边距
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var item = value as TreeViewItem;
            // Null, or any value that is not a TreeViewItem, yields a zero margin instead of an
            // exception.
            if (item == null)
            {
                return new Thickness(0);
            }
            //计算该项深度
            var depth = item.GetDepth();
            // Example: with Indent 19, MarginLeft 5 and depth 2, the left margin is 5 + 19 * 2 =
            // 43 and the other sides stay 0; a top-level item gets just MarginLeft.
            var margin = new Thickness(this.MarginLeft + this.Indent * depth, 0, 0, 0);
            return margin;
        }

        /// <summary>
        /// 不支持反向转换
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion IValueConverter Members

    }

    /// <summary>
    /// TreeViewItem扩展
    /// </summary>
    public static class TreeViewItemExt
    {
        /// <summary>
        /// 获取TreeViewItem的深度
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static int GetDepth(this TreeViewItem item)
        {
            var depth = 0;
            // Each pass moves item up to the next TreeViewItem above it, and the loop stops when
            // none is left, so an item with no TreeViewItem ancestor has depth 0.
            while ((item = item.GetAncestor<TreeViewItem>()) != null)
                 depth++;
            return depth;
        }
    }

    /// <summary>
    /// 可视树扩展
    /// </summary>
    internal static class VisualTreeEx
    {
        /// <summary>
        /// 获取祖先级的元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static T GetAncestor<T>(this DependencyObject source) where T : DependencyObject
        {
            // Because this is a do-while, the source itself is never tested, so a match is always
            // a strict ancestor even when source is already a T.
            do
                source = VisualTreeHelper.GetParent(source);
            while (source != null && !(source is T));
            // This is null when the walk reaches the root without meeting a T.
            return source as T;
        }
    }
}
