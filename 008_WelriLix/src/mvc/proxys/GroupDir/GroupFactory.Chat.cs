namespace WelriLix.mvc.proxys.GroupDir
{
    public static partial class GroupFactory
    {
        static partial void RemoveMessageCache(string groupName)
        {
            WelriLix.proxys.MessageCatcheProxy.Instance.Remove(groupName);
        }
    }
}
