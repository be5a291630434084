using System;

namespace WelriLix.messagemanager
{
    /// <summary>
    /// 打开消息管理器时要显示的聊天记录：会话类型和对象（用户或群）
    /// </summary>
    public class ShowMessageRecordArgs : EventArgs
    {
        public ChatType ChatType { get; set; }

        /// <summary>
        /// User 或 GroupInfoModelBase
        /// </summary>
        public object Target { get; set; }
    }
}
