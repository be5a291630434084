/*
 * Removes a room occupant when an unavailable presence carries a MUC user item, keyed by Jid user
 * part or nick the same way users are added, then sets IsCancel.
 */
using agsXMPP.protocol.client;
using System;

namespace CenterMeetingLibrary.PresenceRoute
{
    public class RemoveUserRoute:RouteBase<Presence>
    {
        public RemoveUserRoute(XmppClient xmppClient) : base(xmppClient)
        {
        }

        public override void Invoke(Presence pres)
        {
            // Presences of any other type, and ones without an item, return with IsCancel left
            // unchanged.
            if (pres.Type != PresenceType.unavailable)
            {
                return;
            }

            if (pres.MucUser?.Item == null)
            {
                return;
            }

            // A room that shows real Jids to moderators only sends none to the others; the nick is
            // the user's name then.
            _xmppClient.RemoveUser(pres.MucUser.Item.Jid?.User ?? pres.From.Resource);

            IsCancel = true;
        }
    }
}
