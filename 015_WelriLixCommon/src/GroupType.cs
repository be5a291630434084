/*
 * Holds integer codes for the two group kinds and string prefixes, each ending in an underscore,
 * for groups, discussions, meetings and third-party entries.
 */
namespace WelriLix.Common
{
    public class GroupType
    {
        /// <summary>
        /// 用户群组
        /// </summary>
        public const int USERGROUP = 1;
        /// <summary>
        /// 临时讨论组
        /// </summary>
        public const int USERDISCUSSION = 2;

        public const string SERVER_GROUP = "group_";
        public const string SERVER_DISCUSSION = "dis_";
        public const string SERVER_MEETINGGROUP = "meeting_";
        public const string SERVER_THIRD = "third_";//app信鸽推送时的前缀
    }
}
