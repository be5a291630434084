namespace WelriLix.core
{
    /// <summary>
    /// 有未读消息的会话
    /// </summary>
    public interface IHasMessage
    {
        bool hasMessage { get; set; }
    }

    /// <summary>
    /// 显示最后一条消息的会话
    /// </summary>
    public interface IShowLastMessage
    {
        string Message { get; set; }

        int UnReadedMessageCount { get; set; }
    }
}

namespace WelriLix.core
{
    /// <summary>
    /// 有提示类型的会话
    /// </summary>
    public interface IPrompt
    {
        string PromptType { get; set; }
    }

    /// <summary>
    /// 聊天记录代理
    /// </summary>
    public interface IChatProxy
    {
    }
}
