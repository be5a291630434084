using GalaSoft.MvvmLight.Ioc;
using WelriLix.ViewModels.ChatHistory;

namespace WelriLix.ViewModels.Login
{
    public abstract partial class LoginTypeBaseModel
    {
        partial void InitChatHistoryList()
        {
            SimpleIoc.Default.GetInstance<ChatHistoryListControlModel>();
        }
    }
}
