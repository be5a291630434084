using WelriLix.mediators;

namespace WelriLix.core
{
    /// <summary>
    /// 群文件菜单项（打开、另存为、转发、删除）被点击：command 为菜单项的 CommandParameter
    /// </summary>
    public delegate void GroupFileMenuMessageHandel(string command, UserGroupTalkingMediator.GroupFileShowInfo info);
}
