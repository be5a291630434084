/*
 * String codes "1" to "4" for point-to-point, group, public group and update uses.
 */
namespace WelriLix.Common
{
    public class FileUseType
    {
        public const string P2P = "1";
        public const string GROUP = "2";
        public const string PUBLICGROUP = "3";
        public const string UPDATEFILE = "4";
    }
}
