/*
 * Wraps one INotification, fixed at construction, in EventArgs for standard .NET events.
 */
using System;

namespace WelriLix.core
{
    public class MessengerEventArgs : EventArgs
    {
        public readonly INotification Notification;

        public MessengerEventArgs(INotification action)
        {
            this.Notification = action;
        }
    }
}
