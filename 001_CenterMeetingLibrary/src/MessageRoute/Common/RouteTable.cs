/*
 * Ordered list of message routes that the grabber callback walks from front to back.
 */
using agsXMPP.protocol.client;
using System.Collections.Generic;

namespace CenterMeetingLibrary.MessageRoute.Common
{
    public class RouteTable
    {
        public IList<RouteBase<Message>> Routes { get { return _routeList; } }

        private IList<RouteBase<Message>> _routeList = new List<RouteBase<Message>>();
    }
}
