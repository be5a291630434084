using GalaSoft.MvvmLight.Ioc;
using WelriLix.ViewModels.ChatHistory;

namespace WelriLix.ViewModels.Login
{
    public abstract partial class LoginTypeBaseModel
    {
        partial void InitChatHistoryList()
        {
            // 再次登录时已注册
            if (!SimpleIoc.Default.IsRegistered<ChatHistoryListControlModel>())
            {
                SimpleIoc.Default.Register<ChatHistoryListControlModel>();
            }
            // Resolving here makes the container build the instance now, so the chat history list
            // exists right after login.
            SimpleIoc.Default.GetInstance<ChatHistoryListControlModel>();
        }
    }
}
