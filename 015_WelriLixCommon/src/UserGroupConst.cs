/*
 * One string constant, compared as the lowercase text conference.
 */
namespace WelriLix.Common
{
    public class UserGroupConst
    {
        /// <summary>
        /// 群组根节点
        /// </summary>
        public const string CONFERENCE = "conference";
    }
}
