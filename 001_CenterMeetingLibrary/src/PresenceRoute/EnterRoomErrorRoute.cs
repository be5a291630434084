/*
 * Handles an error presence whose code is NotFound by reopening the connection through
 * LoginError404 and ending the chain. Other errors go on to later routes.
 */
using agsXMPP.protocol.client;
using System;

namespace CenterMeetingLibrary.PresenceRoute
{
    public class EnterRoomErrorRoute : RouteBase<Presence>
    {
        public EnterRoomErrorRoute(XmppClient xmppClient) : base(xmppClient)
        {
        }

        public override void Invoke(Presence pres)
        {
            if (pres.Type != PresenceType.error)
            {
                return;
            }

            if (pres.Error?.Code == ErrorCode.NotFound)
            {
                _xmppClient.LoginError404();
                IsCancel = true;
            }
        }
    }
}
