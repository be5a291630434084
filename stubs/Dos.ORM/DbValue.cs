// Stand-in for Dos.ORM (not served here): converts values between .NET properties and SQLite columns.
using System;

namespace Dos.ORM
{
    internal static class DbValue
    {
        public static object ToDb(object value)
        {
            if (value == null)
            {
                return DBNull.Value;
            }
            var type = value.GetType();
            if (type.IsEnum)
            {
                return Convert.ToInt64(value);
            }
            if (value is bool)
            {
                return (bool)value ? 1L : 0L;
            }
            return value;
        }

        public static object ToProperty(object value, Type targetType)
        {
            var type = Nullable.GetUnderlyingType(targetType) ?? targetType;
            if (value == null || value is DBNull)
            {
                return targetType.IsValueType && Nullable.GetUnderlyingType(targetType) == null
                    ? Activator.CreateInstance(targetType)
                    : null;
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(value));
            }
            if (type == typeof(string))
            {
                return Convert.ToString(value);
            }
            if (type == typeof(bool))
            {
                var text = value as string;
                if (text != null)
                {
                    return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
                }
                return Convert.ToBoolean(value);
            }
            if (type.IsInstanceOfType(value))
            {
                return value;
            }
            return Convert.ChangeType(value, type);
        }
    }
}
