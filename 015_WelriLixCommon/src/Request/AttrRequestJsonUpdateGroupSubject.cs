/*
 * Two string properties, subject and groupName, with no checks on either value.
 */
namespace WelriLix.Common.Request
{
    /// <summary>
    /// Json号生成对象，修改群或讨论组主题时使用
    /// </summary>
    public class AttrRequestJsonUpdateGroupSubject
    {

        public string subject { get; set; }
        public string groupName { get; set; }

    }
}
