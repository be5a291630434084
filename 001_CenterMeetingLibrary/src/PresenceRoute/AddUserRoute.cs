/*
 * Registers a room occupant when an available presence carries a MUC user item. The name is the
 * item's Jid user part, or else the nick in the From resource. The presence is then marked with
 * IsCancel, and AddSelfUserCompleted is called when the presence is flagged as this client's own.
 */
using agsXMPP.protocol.client;
using agsXMPP.protocol.x.muc;
using agsXMPP.Xml.Dom;
using System;
using System.Linq;

namespace CenterMeetingLibrary.PresenceRoute
{
    public class AddUserRoute : RouteBase<Presence>
    {
        public AddUserRoute(XmppClient xmppClient) : base(xmppClient)
        {
        }

        public override void Invoke(Presence pres)
        {
            if (pres.Type != PresenceType.available)
            {
                return;
            }

            if (pres?.MucUser?.Item == null)
            {
                return;
            }

            _xmppClient.AddUser(pres.MucUser.Item.Jid?.User ?? pres.From.Resource);

            IsCancel = true;

            // The self-presence status code marks the room's echo of this client's own join, so
            // completion fires only after its own user has been added.
            if (pres.MucUser.SelectElements<Status>().Any(s => s.Code == StatusCode.SelfPresence))
            {
                _xmppClient.AddSelfUserCompleted();
            }
        }


    }
}
