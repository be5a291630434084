/*
 * Carries the target conversation and the requested layout. A chat window acts only when targetId
 * equals its own target and the state is 隐藏文件发送列表.
 */
namespace WelriLix.mediators
{
    /// <summary>
    /// 改变聊天窗口大小（"_changeChatWindowSize"）的参数：哪个会话的窗口，改成什么样
    /// </summary>
    public class ChangeChatWindowSizeArgs
    {
        public PageState pageState { get; set; }

        public string targetId { get; set; }
    }

    /// <summary>
    /// 聊天窗口的布局
    /// </summary>
    public enum PageState
    {
        隐藏文件发送列表
    }
}
