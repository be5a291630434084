/*
 * Detects that this user has just created the room. That means an available presence where the
 * user holds the moderator role and the muc status list includes NewRoom. It then raises the
 * unlock event and submits the room configuration.
 */
using agsXMPP.protocol.client;
using agsXMPP.protocol.x.muc;
using System;
using System.Linq;

namespace CenterMeetingLibrary.PresenceRoute
{
    public class CreateRoomRoute : RouteBase<Presence>
    {
        public CreateRoomRoute(XmppClient xmppClient) : base(xmppClient)
        {
        }

        public override void Invoke(Presence pres)
        {
            if (pres.Type != PresenceType.available)
            {
                return;
            }

            if (pres.MucUser?.Item == null)
            {
                return;
            }

            if (pres.MucUser.Item.Role != Role.moderator)
            {
                return;
            }

            if (!pres.MucUser.SelectElements<Status>().Where(s=>s.Code==StatusCode.NewRoom).Any())
            {
                return;
            }

            _xmppClient.UnlockRoomSubmitPrivious();
            // IsCancel stays false, so later routes also see this presence.
            _xmppClient.SendCreateRoomSubmitIq();
        }

    }
}
