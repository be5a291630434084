/*
 * A static relay for the message box: OnReadMessage raises ReadMessageEvent with the chosen
 * message so a subscriber can open it.
 */
using WelriLix.PlainObject.Sqlite;

namespace WelriLix.mediators
{
    /// <summary>
    /// 消息盒子（新消息列表）：用户选了一条消息时通知主窗口打开它。
    /// 消息盒子窗口本身尚在开发中（主窗口的消息盒子按钮只提示），这里只有它的事件。
    /// </summary>
    public static class MessagRecivedBoxMediator
    {
        /// <summary>
        /// The event is static, so it has no instance and handlers stay attached until they remove
        /// themselves.
        /// </summary>
        public static event AppNotifyIconMediator.ReadMessageHandel ReadMessageEvent;

        /// <summary>
        /// 打开选中的消息
        /// </summary>
        public static void OnReadMessage(IChatMessageModel model)
        {
            // With no subscribers the event is null, and the null-conditional call turns raising
            // it into a no-op.
            ReadMessageEvent?.Invoke(model);
        }
    }
}
