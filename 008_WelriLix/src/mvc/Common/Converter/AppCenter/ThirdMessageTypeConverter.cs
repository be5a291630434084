/*
 * Maps a third-party message type, given as a member name or number text, to a Chinese label:
 * System and Notice get their own labels, and every other value gets the unknown label.
 */
using System;
using System.Windows.Data;
using WelriLix.PlainObject.Enum;

namespace WelriLix.mvc.Common.Converter.AppCenter
{
    /// <summary>
    /// 第三方消息类型转换
    /// </summary>
    public class ThirdMessageTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null becomes "255" before parsing; text that fails to parse keeps None.
            var s = "255";
            if (value != null)
                s = value.ToString();
            ThirdMessageType t = ThirdMessageType.None;
            // Numeric text such as "7" parses to that number even when no member has it, and such
            // a value reaches the default label.
            Enum.TryParse(s.ToString(), out t);
            switch (t)
            {
                case ThirdMessageType.System: return "系统消息";
                case ThirdMessageType.Notice: return "通知公告";
                default: return "未知消息";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
