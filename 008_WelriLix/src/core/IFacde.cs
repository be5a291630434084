/*
 * Declares the central registry. It stores proxies and mediators by key, binds command types to
 * notification names, and dispatches a name through SendNotification with an optional body and
 * XMPP type.
 */
using System;

namespace WelriLix.core
{
    /// <summary>
    /// 门面：注册代理、调停者、命令并分发通知
    /// </summary>
    public interface IFacde
    {
        void RegistProxy(string key, IProxy proxy);

        IProxy GetProxy(string key);

        void RegistMediator(IMediator mediator);

        IMediator GetMediator(string key);

        void RemoveMediator(string key);

        void RegistCommand(string notificationName, Type commandType);

        void SendNotification(string notificationName, object body = null);

        void SendNotification(string notificationName, object body, XMPPMsgType msgType);
    }
}
