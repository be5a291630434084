/*
 * Maps PlainObject.ChatMesType values to lowercase strings and back. ToString switches over ten
 * named members, each returning one of the static strings below, and falls back to the enum's own
 * name for any other value. ToEnum walks every enum name and compares the input with ToString's
 * output for each candidate, so the two methods stay in step and a new mapping needs only a new
 * field and case.
 */
using System;

namespace WelriLix.Common
{
    /// <summary>
    /// ChatMesType的转换
    /// </summary>
    public class ChatMesTypeConvert
    {
        /// <summary>
        /// Static fields, not readonly, so reassigning one changes the string that both ToString
        /// and ToEnum use.
        /// </summary>
        static string receiveMeg = "receive";
        static string sendMeg = "send";
        static string errorMeg = "error";
        static string systemMeg = "system";
        static string broadcastMeg = "broadcast";
        static string fileMeg = "file";
        static string successMeg = "success";
        static string consoleMeg = "console";
        static string failMeg = "fail";
        static string none = "none";
        /// <summary>
        /// ChatMesType转换成字符串
        /// </summary>
        /// <param name="chatMegType"></param>
        /// <returns></returns>
        public static string ToString(PlainObject.ChatMesType chatMegType)
        {
            string rtnString = string.Empty;
            switch (chatMegType)
            {
                case PlainObject.ChatMesType.ReceiveMeg:
                    rtnString = receiveMeg;
                    break;
                case PlainObject.ChatMesType.SendMeg:
                    rtnString = sendMeg;
                    break;
                case PlainObject.ChatMesType.ErrorMeg:
                    rtnString = errorMeg;
                    break;
                case PlainObject.ChatMesType.SystemMeg:
                    rtnString = systemMeg;
                    break;
                case PlainObject.ChatMesType.BroadcastMeg:
                    rtnString = broadcastMeg;
                    break;
                case PlainObject.ChatMesType.FileMeg:
                    rtnString = fileMeg;
                    break;
                case PlainObject.ChatMesType.SuccessMeg:
                    rtnString = successMeg;
                    break;
                case PlainObject.ChatMesType.ConsoleMeg:
                    rtnString = consoleMeg;
                    break;
                case PlainObject.ChatMesType.FailMeg:
                    rtnString = failMeg;
                    break;
                case PlainObject.ChatMesType.None:
                    rtnString = none;
                    break;
                default:
                    // Members without a case come back under their declared name, which ToEnum
                    // then also accepts.
                    rtnString = chatMegType.ToString();
                    break;
            }
            return rtnString;
        }

        /// <summary>
        /// 字符串转换成ChatMesType
        /// </summary>
        /// <param name="typeName"></param>
        /// <returns></returns>
        public static PlainObject.ChatMesType ToEnum(string typeName)
        {
            // ErrorMeg is the result when typeName matches nothing, including null or an empty
            // string.
            PlainObject.ChatMesType rtnMesType = PlainObject.ChatMesType.ErrorMeg;

            Type mesTypeType = typeof(PlainObject.ChatMesType);

            foreach (string name in Enum.GetNames(mesTypeType))
            {
                PlainObject.ChatMesType mesType = (PlainObject.ChatMesType)Enum.Parse(mesTypeType, name);
                // Accepts either the lowercase string or the member name, so "send" and "SendMeg"
                // both give SendMeg; the comparison is case-sensitive, so "Send" matches neither
                // and yields ErrorMeg.
                if (ToString(mesType) == typeName || mesType.ToString() == typeName)
                {
                    rtnMesType = mesType;
                    break;
                }
            }
            return rtnMesType;
        }
    }
}
