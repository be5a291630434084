using System;
using WelriLix.PlainObject.Enum;

namespace WelriLix.Common.Common
{
    /// <summary>
    /// 用来进行转换A列和B列的转换的方法。
    /// 【群类型】
    /// </summary>
    public class GroupTypeConverter
    {
        /// <summary>
        /// 数据库枚举类型转换为字符串
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static string ConvertToString(GroupDbType type)
        {
            return ((int)type).ToString();
        }

        /// <summary>
        /// 枚举转换为数据库的int类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static int ToInt(GroupDbType type)
        {
            return (int)type;
        }

        /// <summary>
        /// 将字符串转换为枚举类型
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static GroupDbType ToEnum(string type)
        {
            try
            {
                // A non-numeric string falls back to Organization; a number with no matching
                // member is cast through unchanged.
                return (GroupDbType)Convert.ToInt32(type);
            }
            catch
            {
                //转换异常
                return GroupDbType.Organization;
            }
        }
    }

    /// <summary>
    /// 用户角色转换类
    /// </summary>
    public class GroupUserRoleConvert
    {
        /// <summary>
        /// 枚举类型转换为字符串
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static string ConvertToString(GroupUserRole role)
        {
            return ((int)role).ToString();
        }

        /// <summary>
        /// 字符串转换为枚举类型
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static GroupUserRole ToEnum(string role)
        {
            try
            {
                // Unparsable text falls back to Creater; an out-of-range number is not checked.
                return (GroupUserRole)Convert.ToInt32(role);
            }
            catch
            {
                return GroupUserRole.Create;
            }
        }

        /// <summary>
        /// 整数转换为枚举
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public static GroupUserRole ToEnum(int role)
        {
            try
            {
                // Converting an int to an int cannot fail, so this fallback is never reached and
                // any number is cast as it is.
                return (GroupUserRole)Convert.ToInt32(role);
            }
            catch
            {
                return GroupUserRole.Create;
            }
        }
    }
}
