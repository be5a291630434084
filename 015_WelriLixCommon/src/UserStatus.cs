/*
 * Translates presence status among lowercase strings such as online, the UserState enum and a
 * selection index. The string constants are const, so they can serve as switch case labels even
 * though they are declared below the methods. The mappings don't round-trip for every input:
 * unknown strings become Online in GetUserStatus but index 0 in getStateSelectIndex, and unlisted
 * enum values become offline.
 */
using System;
using WelriLix.PlainObject.Enum;

namespace WelriLix.Common
{
    public class UserStatus
    {

        public static int getStateSelectIndex(string state)
        {
            // The -1 is always overwritten, since every path through the switch assigns; a null
            // state takes the default branch and gives 0.
            int result = -1;
            switch (state)
            {
                case Online:                    
                    result = 1;
                    break;
                case Leaveing:                    
                    result = 2;
                    break;
                case Busy:                    
                    result = 3;
                    break;
                case Offline:                    
                    result = 0;
                    break;
                case Disturb:                    
                    result = 4;
                    break;
                // Unknown text maps to 0, the same index as offline, so a capitalized "Online"
                // gives 0.
                default:
                    result = 0;
                    break;
            }
            return result;
        }

         //备注
        //在线：online ,离开：leaveing ,隐身：offline,忙碌：busy,请勿打扰：disturb


        public static PlainObject.Enum.UserState GetUserStatus(string status)
        {
            switch (status) {
                case Online: return PlainObject.Enum.UserState.Online;
                case Busy: return PlainObject.Enum.UserState.Busy;
                case Disturb: return PlainObject.Enum.UserState.Disturb;
                case Leaveing: return PlainObject.Enum.UserState.Leaveing;
                case Offline: return PlainObject.Enum.UserState.Offline;
                // Unknown or null status reads as Online, unlike getStateSelectIndex, which falls
                // back to the offline index.
                default: return PlainObject.Enum.UserState.Online;
            }
        }

        public static string GetUserStatus(PlainObject.Enum.UserState status)
        {
            switch (status)
            {
                case PlainObject.Enum.UserState.Online: return Online;
                case PlainObject.Enum.UserState.Leaveing: return Leaveing;
                case PlainObject.Enum.UserState.Disturb: return Disturb;
                case PlainObject.Enum.UserState.Busy: return Busy;
                // Offline and any unlisted enum value both come out as offline.
                default: return Offline;
            }
        }
        
        
        /// <summary>
        /// 在线状态
        /// </summary>
        public const string Online = "online";

        /// <summary>
        /// 离开状态
        /// </summary>
        public const string Leaveing = "leaveing";

        /// <summary>
        /// 忙碌状态
        /// </summary>
        public const string Busy = "busy";

        /// <summary>
        /// 隐身状态
        /// </summary>   
        public const string Offline = "offline";

        /// <summary>
        /// 请勿打扰状态
        /// </summary> 
        public const string Disturb = "disturb";

    }
}
