/*
 * Declares a keyed view mediator. On registration the facade subscribes it to the names from
 * LstNotification, sets its facde, and calls HandNotification for each matching notification.
 */
using System.Collections.Generic;
using System.Windows.Threading;

namespace WelriLix.core
{
    /// <summary>
    /// 视图调停者：按名称订阅通知
    /// </summary>
    public interface IMediator
    {
        IFacde facde { get; set; }

        string Key { get; }

        DispatcherObject GetViewUI();

        /// <summary>
        /// 订阅的通知名称
        /// </summary>
        List<string> LstNotification();

        void HandNotification(INotification action);
    }
}
