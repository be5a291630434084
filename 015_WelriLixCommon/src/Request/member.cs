/*
 * Holds a group member's user number and role, both as strings, while GroupRole defines role codes
 * as the integers 10, 20 and 50.
 */
namespace WelriLix.Common.Request
{
    /// <summary>
    /// 成员信息
    /// </summary>
    public class member
    {
        private string _userNo;

        /// <summary>
        /// 群成员用户标识
        /// </summary>
        public string userNo
        {
            get { return _userNo; }
            set { _userNo = value; }
        }
        private string _role;

        /// <summary>
        /// 群成员角色
        /// </summary>
        public string role
        {
            get { return _role; }
            set { _role = value; }
        }
    }
}
