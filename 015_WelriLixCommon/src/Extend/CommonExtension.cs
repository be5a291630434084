/*
 * Small extension helpers: joining strings, a Chinese weekday name, a user-type check and a
 * first-match search.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelriLix.Common.Extend
{
    /// <summary>
    /// 通用方法扩展
    /// </summary>
    public static class CommonExtension
    {
        private static string[] _weekStrs = new string[] { "日", "一", "二", "三", "四", "五", "六" };

        /// <summary>
        /// 将所有的值使用连接符连接
        /// </summary>
        /// <param name="strs"></param>
        /// <param name="separator">默认为逗号</param>
        /// <returns></returns>
        public static string JoinIEnumerable(this IEnumerable<string> strs, string separator = ",")
        {
            // A null sequence yields an empty string instead of throwing.
            if (strs == null) { return string.Empty; }
            return string.Join(separator, strs);
        }

        public static string GetWeekDayChinese(this DateTime dateTime)
        {
            // DayOfWeek numbers Sunday as 0, which matches the array order, so Sunday maps to "日"
            // and Saturday (6) to "六".
            return _weekStrs[dateTime.DayOfWeek.GetValue()];
        }

        /// <summary>
        /// 是否是学生
        /// </summary>
        /// <param name="userType"></param>
        /// <returns></returns>
        public static bool GetIsStudent(this int userType)
        {
            return userType == 2;
        }

        /// <summary>
        /// Returns the zero-based position of the first item for which func is true, outputting
        /// that item too, and stops enumerating there; with no match it returns -1 and default(T).
        /// </summary>
        public static int FindIndex<T>(this IEnumerable<T> enumerable, Func<T, bool> func, out T t)
        {
            int index = 0;
            foreach (T item in enumerable)
            {
                if (func.Invoke(item))
                {
                    t = item;
                    return index;
                }
                index++;
            }
            t = default(T);
            return -1;
        }
    }
}
