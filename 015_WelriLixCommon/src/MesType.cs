/*
 * String message-type tags in mixed case; ordinary string comparison is case-sensitive, so match
 * them exactly as written.
 */
namespace WelriLix.Common
{
    public class MesType
    {
        public const string P2PMESSAGE = "p2pmessage";          //点对点
        public const string USERGROUPMESSAGE = "usergroupMessage";  //群组

        public const string DISCUSSTIONMESSAGE = "discusstionMessage";  //讨论组

        public const string ERRORMESSAGE = "errorMessage";      //当前状态不允许聊天处理提示类型

    }
}
