/*
 * Holds one group name in a backing field; it reads null until set.
 */
namespace WelriLix.Common.Request
{
    /// <summary>
    /// 群或讨论组分享时展示信息
    /// </summary>
    public class GroupName
    {
        private string _groupName;

        public string groupName
        {
            get { return _groupName; }
            set { _groupName = value; }
        }
    }
}
