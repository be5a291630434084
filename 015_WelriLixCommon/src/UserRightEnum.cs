/*
 * A class, not an enum, holding right codes as strings, such as "1".
 */
namespace WelriLix.Common
{
    public class UserRightEnum
    {
        /// <summary>
        /// 创建会话/群组/协作组
        /// </summary>
        public const string CreateGroup = "1";
    }
}
