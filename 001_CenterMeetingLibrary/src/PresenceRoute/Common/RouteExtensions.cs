/*
 * Attaches a chain of presence routes to an XMPP connection in the same way as the message
 * version. A fresh route table is captured by a PresenceGrabber callback, which clears IsCancel
 * before each route and stops at the first route that sets it.
 */
using agsXMPP;
using agsXMPP.Collections;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace CenterMeetingLibrary.PresenceRoute.Common
{
    public static class RouteExtensions
    {

        public static void RegistPresenceRoute(this XmppClient xmppClient, Jid targetJid)
        {
            var routeTable = new RouteTable();
            RegistRoute(xmppClient, routeTable);
            // The bare-JID comparer lets presences from every occupant of the room through.
            xmppClient.Xmpp.PresenceGrabber.Add(targetJid, new BareJidComparer(),
                                 delegate (object sender, Presence pres, object data)
                                 {
                                     foreach (var route in routeTable.Routes)
                                     {
                                         route.IsCancel = false;
                                         route.Invoke(pres);
                                         if (route.IsCancel)
                                         {
                                             return;
                                         }
                                     }
                                 }, null);
        }


        private static void RegistRoute(XmppClient xmpp, RouteTable routeTable)
        {
            // Error handling runs first, so a NotFound error stops before any user add or remove
            // handling.
            routeTable.Routes.Add(new EnterRoomErrorRoute(xmpp));
            routeTable.Routes.Add(new CreateRoomRoute(xmpp));
            routeTable.Routes.Add(new AddUserRoute(xmpp));
            routeTable.Routes.Add(new RemoveUserRoute(xmpp));
        }

    }
}
