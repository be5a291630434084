/*
 * Turns the current sort mode into an arrow state for one column header. The parameter names the
 * column (1 name, 2 size, 3 upload time), and the result is "up" or "down" for the sorted column
 * and "none" for every other column.
 */
using System;
using System.Windows.Data;
using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.Common.Converter.GroupShare
{
    /// <summary>
    /// 排序指示图标转换,未选择状态传“none”，选择上转换传“up”，选择下转下传“down”
    /// </summary>
    public class FileCompareConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (parameter == null)
                return null;
            if (value == null)
                return null;
            ShareFileCompareType t = ShareFileCompareType.UploadNameDown;
            Enum.TryParse(value.ToString(), out t);
            var p = parameter.ToString();
            // Example: FileSizeUp with parameter "2" gives "up", while with "1" or "3" it gives
            // "none".
            switch (t)
            {
                case ShareFileCompareType.FileSizeDown:
                    return p == "2" ? "down" : "none";
                case ShareFileCompareType.FileSizeUp:
                    return p == "2" ? "up" : "none";
                case ShareFileCompareType.UploadTimeDown:
                    return p == "3" ? "down" : "none";
                case ShareFileCompareType.UploadTimeUp:
                    return p == "3" ? "up" : "none";
                case ShareFileCompareType.UploadNameUp:
                    return p == "1" ? "up" : "none";
                case ShareFileCompareType.UploadNameDown:
                // A value that matches no listed member also lands here, so the name column shows
                // "down", as for UploadNameDown.
                default:
                    return p == "1" ? "down" : "none";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
