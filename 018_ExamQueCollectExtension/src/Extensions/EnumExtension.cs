/*
 * Reads enum metadata through reflection. GetTypeName returns a member's Description attribute
 * text via GetAttribute and GetDescName, and GetTypeId returns its numeric value via GetValue.
 * GetDictionaryInfos turns each distinct value of an enum type into a DictionaryInfo that carries
 * both, plus the member name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using ExamQueCollect.Model.Common;

namespace ExamQueCollect.Extension.Extensions
{
    public static class EnumExtension
    {
        private static T GetAttribute<T>(this Enum value) where T : Attribute
        {
            // The field is found by the value's name, so the value must be a declared member; a
            // combined or undefined value has no such field.
            FieldInfo info = value.GetType().GetField(value.ToString());
            Attribute attribute = Attribute.GetCustomAttribute(info, typeof(T));
            return attribute as T;
        }

        private static string GetDescName(this Enum value)
        {
            DescriptionAttribute des = GetAttribute<DescriptionAttribute>(value);
            // A member without a Description attribute yields an empty string, not null.
            return des != null ? des.Description : string.Empty;
        }

        private static int GetValue(this Enum value)
        {
            // The hash code of an int-backed enum equals its underlying number.
            return value.GetHashCode();
        }

        /// <summary>
        /// 得到题型名称
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetTypeName(this Enum value)
        {
            return GetDescName(value);
        }

        public static int GetTypeId(this Enum value)
        {
            return GetValue(value);
        }

        public static IEnumerable<T> GetEnumerable<T>() where T : struct
        {
            // Distinct: a value that has several member names is listed once.
            return (from T t in Enum.GetValues(typeof(T)) select t).Distinct();
        }

        public static IEnumerable<DictionaryInfo> GetDictionaryInfos<T>() where T : struct
        {
            // When members share a number, ToString returns only one of their names.
            var enumnerable = from t in Enum.GetValues(typeof(T)).Cast<T>().Distinct() select t as Enum;
            return enumnerable.Select(type => new DictionaryInfo
            {
                TypeId = GetTypeId(type),
                TypeName = GetTypeName(type),
                Name = type.ToString()
            });
        }
    }
}
