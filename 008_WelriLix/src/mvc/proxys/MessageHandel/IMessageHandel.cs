namespace WelriLix.mvc.proxys.MessageHandel
{
    /// <summary>
    /// 消息处理：按顺序处理收到的消息，处理后设置 IsBreak 停止后续处理
    /// </summary>
    public interface IMessageHandel
    {
        void Handel(MessageContext msgContext);
    }
}
