/*
 * Reflection helpers for enums: reading an attribute or Description from an enum member, getting
 * its number, and listing all values of an enum type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace WelriLix.Common.Extend
{
    /// <summary>
    /// 枚举功能扩展
    /// </summary>
    public static class EnumEx
    {
        /// <summary>
        /// 获得派入的特性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            // Finds the field whose name equals value.ToString(); a value matching no single named
            // member has no such field, and GetCustomAttribute then throws ArgumentNullException.
            return Attribute.GetCustomAttribute(value.GetType().GetField(value.ToString()), typeof(T)) as T;
        }

        /// <summary>
        /// 获得描述
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetDescription(this Enum value)
        {
            DescriptionAttribute attr = value.GetAttribute<DescriptionAttribute>();
            // A member without a Description attribute gives an empty string.
            if (attr == null) { return string.Empty; }
            return attr.Description;
        }

        /// <summary>
        /// 获得枚举代表的值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetValue(this Enum value)
        {
            // For an int-backed enum the hash code is the numeric value, so DayOfWeek.Sunday gives
            // 0.
            return value.GetHashCode();
        }

        public static IEnumerable<T> GetValues<T>() where T : struct
        {
            // Values come in Enum.GetValues order, sorted by underlying value; a T that is not an
            // enum throws ArgumentException when enumeration starts.
            foreach (T item in Enum.GetValues(typeof(T)))
            {
                yield return item;
            }
        }
    }
}
