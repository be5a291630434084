/*
 * Attaches a chain of message routes to an XMPP connection. Each call builds its own route table
 * with the routes in a fixed order. A grabber callback captures that table and runs the routes one
 * by one until one of them sets IsCancel.
 */
using agsXMPP;
using agsXMPP.Collections;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace CenterMeetingLibrary.MessageRoute.Common
{
    public static class RouteExtensions
    {

        public static void RegistMessageRoute(this XmppClient xmppClient, Jid targetJid)
        {
            var routeTable = new RouteTable();
            RegistRoute(xmppClient, routeTable);
            // BareJidComparer matches on the bare JID, so messages from any occupant resource in
            // the room reach the callback.
            xmppClient.Xmpp.MessageGrabber.Add(targetJid, new BareJidComparer(),
                                 delegate (object sender, Message msg, object data)
                                 {
                                     foreach (var route in routeTable.Routes)
                                     {
                                         // The flag is cleared before each route, so only the
                                         // route that just ran can stop the chain.
                                         route.IsCancel = false;
                                         route.Invoke(msg);
                                         if (route.IsCancel)
                                         {
                                             return;
                                         }
                                     }
                                 }, null);
        }


        private static void RegistRoute(XmppClient xmpp, RouteTable routeTable)
        {
            // Order matters. Error messages stop before the other routes, and a message that
            // carries a subject is treated as a subject change, so it never reaches
            // RoomMessageRoute.
            routeTable.Routes.Add(new ErrorMessageRoute(xmpp));
            routeTable.Routes.Add(new UpdateSubjectRoute(xmpp));
            routeTable.Routes.Add(new RoomMessageRoute(xmpp));
        }

    }
}
