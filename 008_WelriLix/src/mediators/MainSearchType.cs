/*
 * Kinds of group that the main window search can target.
 */
namespace WelriLix.mediators
{
    /// <summary>
    /// 主窗口搜索类型
    /// </summary>
    public enum MainSearchType
    {
        Group,
        DiscussGroup,
        ProjectGrop
    }
}
