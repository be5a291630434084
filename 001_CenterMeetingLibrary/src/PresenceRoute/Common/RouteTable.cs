/*
 * Ordered list of presence routes that the grabber callback walks from front to back.
 */
using agsXMPP.protocol.client;
using System.Collections.Generic;

namespace CenterMeetingLibrary.PresenceRoute.Common
{
    public class RouteTable
    {
        public IList<RouteBase<Presence>> Routes { get { return _routeList; } }

        private IList<RouteBase<Presence>> _routeList = new List<RouteBase<Presence>>();
    }
}
