namespace WelriLix.mvc.Common.ProcessProcotol
{
    /// <summary>
    /// 发送消息的快捷键方式
    /// </summary>
    public enum SendMessageKeyboardWay
    {
        enter发送,
        ctrlEnter发送
    }
}
