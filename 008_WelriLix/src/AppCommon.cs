/*
 * Exposes one static QuickSet instance that any code in the application can reach.
 */
namespace WelriLix
{
    public class AppCommon
    {
        /// <summary>
        /// 快速配置类
        /// </summary>
        public static QuickSet Quick = new QuickSet();

    }
}
