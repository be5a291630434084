/*
 * Reflection helpers for enums: GetAttribute finds the enum field whose name matches the value's
 * ToString() and reads an attribute from it. GetDescription uses it to return DescriptionAttribute
 * text, and GetValues yields every defined member of an enum type.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.ComponentModel;

namespace AlreRa
{
    internal static class EnumExtensions
    {
        public static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            // GetField needs a name that matches one declared member, so a combined flags value or
            // an undefined number gives no field here.
            var type = value.GetType().GetField(value.ToString());
            return Attribute.GetCustomAttribute(type, typeof(T)) as T;
        }

        public static string GetDescription(this Enum value)
        {
            DescriptionAttribute des = value.GetAttribute<DescriptionAttribute>();
            // A member without a DescriptionAttribute gives an empty string, not null.
            return des != null ? des.Description : string.Empty;
        }

        /// <summary>
        /// 获取某个枚举项的theValue值
        /// </summary>
        /// <returns></returns>
        public static int GetValue(this Enum value)
        {
            return value.GetHashCode();
        }

        public static IEnumerable<T> GetValues<T>() where T : struct
        {
            foreach (object o in Enum.GetValues(typeof(T)))
            {
                yield return (T)o;
            }
        }
    }
}
