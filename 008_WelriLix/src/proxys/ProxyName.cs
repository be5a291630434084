/*
 * Holds the name string used to register the pop-window manager proxy.
 */
namespace WelriLix.proxys
{
    /// <summary>
    /// 代理注册名
    /// </summary>
    public static class ProxyName
    {
        public const string PopWindowMangerProxy = "PopWindowMangerProxy";
    }
}
