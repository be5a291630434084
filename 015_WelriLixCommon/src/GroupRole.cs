namespace WelriLix.Common
{
    /// <summary>
    /// Role codes are ints, while member.role holds a string.
    /// </summary>
    public class GroupRole
    {
        /// <summary>
        /// 临时讨论组或群组的创建者.
        /// </summary>
        public const int Creater = 10;
        /// <summary>
        /// 群管理者
        /// </summary>
        public const int manager = 20;
        /// <summary>
        /// 群成员
        /// </summary>
        public const int member = 50;
    }
}
