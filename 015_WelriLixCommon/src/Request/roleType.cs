/*
 * The role codes are strings, not numbers, so compare them as text.
 */
namespace WelriLix.Common.Request
{
    /// <summary>
    /// 学生还是老师
    /// </summary>
    public class roleType
    {
        public const string STUDENT = "1";

        public const string TEACHER = "2";
    }
}
