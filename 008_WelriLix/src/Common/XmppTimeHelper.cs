/*
 * Runs an asynchronous request synchronously. The action gets an unset AutoResetEvent and a
 * holder, stores the reply in the holder and sets the event, and CheckTimeout waits up to
 * timeoutInterval milliseconds, 30000 by default.
 */
using System;
using System.Threading;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.PlainObject.Enum;

namespace WelriLix.Common
{
    public class XmppTimeoutHelper
    {
        public static XmppIqReturnEventArgs CheckTimeout(Action<AutoResetEvent, IqTimeout> action, int timeoutInterval=30000)
        {
            IqTimeout output = new IqTimeout();
            AutoResetEvent mEvent = new AutoResetEvent(false);

            action(mEvent, output);
            // On success the holder's Args are returned as stored, which is null if the event was
            // set without storing; on timeout a fresh TimeOut result is returned.
            bool isSuccess = mEvent.WaitOne(timeoutInterval);
            if (isSuccess)
            {
                return output.Args;
            }
            return new XmppIqReturnEventArgs()
            {
                Status = IqReceiveStatus.TimeOut
            };
        }


    }

    public class IqTimeout
    {
        public XmppIqReturnEventArgs Args { get; set; }
    }
}
