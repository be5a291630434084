/*
 * Keeps two static string properties shared by the whole process, plus path fragments:
 * USERDATAROOT + SQLITE + WELRILIX gives UserData\SQLite\WelriLix.db.
 */
using System.Management;

namespace WelriLix.Common
{
    public class DirectionData
    {
        public static string _fromDiv = "";
        public static string fromDiv
        {
            get;
            set;
        }

        public static string toDiv
        {
            get;
            set;
        }

        public const string USERDATAROOT = "UserData";
        public const string SQLITE = @"\SQLite";
        public const string WELRILIX = @"\WelriLix.db";
    }

}
