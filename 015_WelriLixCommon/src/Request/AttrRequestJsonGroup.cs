/*
 * Plain settable properties defaulting to zero or null; nothing here checks maxUsers or the text
 * lengths.
 */
namespace WelriLix.Common.Request
{
    /// <summary>
    /// Json号生成对象--创建群或讨论组
    /// </summary>
    public class AttrRequestJsonGroup
    {
        public int groupType { get; set; }

        public int maxUsers { get; set; }

        public string subject { get; set; }

        public string groupName { get; set; }

        public string desc { get; set; }

    }
}
