/*
 * Static string, not const, so it can be reassigned at runtime.
 */
namespace WelriLix.Common
{
    public class offlineMessageNumber
    {
        public static string P2PMESSAGENUM = "100";
    }
}
