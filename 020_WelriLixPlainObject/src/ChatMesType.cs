namespace WelriLix.PlainObject
{
    using WelriLix.PlainObject.Common;

    /// <summary>
    /// 本地消息对象
    /// </summary>
    public enum ChatMesType
    {
        /// <summary>
        /// Members take positional numbers from None at 0, so inserting or reordering one renumbers
        /// every later member, including values already stored as MessageType.
        /// </summary>
        None,
        /// <summary>
        /// 收到消息
        /// </summary>
        ReceiveMeg,
        /// <summary>
        /// 发送消息
        /// </summary>
        SendMeg,
        /// <summary>
        /// 错误消息
        /// </summary>
        ErrorMeg,
        /// <summary>
        /// 系统消息
        /// </summary>
        SystemMeg,
        /// <summary>
        /// 广播消息
        /// </summary>
        BroadcastMeg,
        /// <summary>
        /// 文件消息
        /// </summary>
        FileMeg,
        /// <summary>
        /// 红色警示消息
        /// </summary>
        SuccessMeg,
        /// <summary>
        /// 控制台消息
        /// </summary>
        ConsoleMeg,
        /// <summary>
        /// 失败消息
        /// </summary>
        FailMeg
    }

}
