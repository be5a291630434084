using System.ComponentModel;

namespace ExamQueCollect.Model.Enum
{
    /// <summary>
    /// 树节点类型；Course和Chapter的值即Question表ItemType列（0：课程 1：章节）。
    /// ExamSubject is the course node under another name.
    /// </summary>
    public enum NodeItemType
    {
        [Description("课程")]
        Course = 0,
        [Description("课程")]
        ExamSubject = Course,

        [Description("章节")]
        Chapter = 1,

        [Description("专业")]
        Specialty = 2,

        [Description("试题")]
        TestQuestion = 3
    }
}
