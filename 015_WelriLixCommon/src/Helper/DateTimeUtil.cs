/*
 * Static helpers for date text: fixed format strings, reformatting parsed text to yyyy-MM-dd
 * HH:mm:ss, and comparison. Parsing follows the current thread's culture.
 * SetCurrentThreadTimeFormat adjusts that culture, so calling it first can change how later parses
 * on the same thread read text.
 */
using System;
using System.Globalization;
using System.Threading;

namespace WelriLix.Common
{
    /// <summary>
    /// 日期时间格式助手类
    /// </summary>
    public class DateTimeUtil
    {
        public const string DateFormat = "yyyy-MM-dd";

        public const string DateFormat2 = "yyyy-MM-dd HH:mm:ss";

        public const string DateFormatAll = "yyyy-MM-dd HH:mm:ss.fff";

        /// <summary>
        /// 设置当前线程的格式化字符串,用于字符串与日期格式的相互转换
        /// </summary>
        public static void SetCurrentThreadTimeFormat()
        {
            // The culture is cloned because the thread's current one may be read-only. Assigning
            // the edited copy back affects only this thread.
            CultureInfo culture = (CultureInfo)Thread.CurrentThread.CurrentCulture.Clone();
            culture.DateTimeFormat.ShortDatePattern = DateFormat;
            culture.DateTimeFormat.DateSeparator = "-";
            culture.DateTimeFormat.LongTimePattern = "HH:mm:ss";
            culture.DateTimeFormat.TimeSeparator = ":";
            Thread.CurrentThread.CurrentCulture = culture;
        }

        /// <summary>
        /// 将时间文本统一为 yyyy-MM-dd HH:mm:ss，无法识别时取当前时间
        /// </summary>
        public static string CorrectDateTime(string time)
        {
            DateTime dt;
            if (!DateTime.TryParse(time, out dt))
            {
                // Null, empty or unreadable text falls back to the current time instead of
                // throwing.
                dt = DateTime.Now;
            }
            return dt.ToString(DateFormat2);
        }

        /// <summary>
        /// 比较两个时间文本，前者早于后者返回负数
        /// </summary>
        public static int DateTimeCompare(string time1, string time2)
        {
            // Parse throws on unreadable text here, unlike CorrectDateTime.
            return DateTime.Compare(DateTime.Parse(time1), DateTime.Parse(time2));
        }

        public static int DateTimeCompare(DateTime time1, DateTime time2)
        {
            return DateTime.Compare(time1, time2);
        }
    }
}
