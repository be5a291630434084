/*
 * Decides whether the current user may create a discussion group: user type 2 also needs the
 * app-init flag UserCanCreateDiscuss, and any other type always may.
 */
using WelriLix.proxys;
namespace WelriLix.mvc.Common.ClassInfo
{
    public static class CreateDiscussHelper
    {
        public static bool CanCreateDiscuss()
        {
            if (UserProxy.Instance.UserType == 2 
                && !AppInitProxy.Instance.UserCanCreateDiscuss)
            {
                return false;
            }
            return true;
        }

        public static string NotCreateDiscussHint = "您当前没有权限创建讨论组。";
    }
}
