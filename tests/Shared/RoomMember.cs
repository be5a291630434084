// Test helper: a member of a meeting's room (CenterMeetingLibrary's XmppClient) with what its client raised, as text.
using System;
using System.Collections.Concurrent;
using CenterMeetingLibrary;

namespace TestShared
{
    public class RoomMember
    {
        public XmppClient Client;
        public readonly BlockingCollection<string> Events = new BlockingCollection<string>();

        /// <summary>Waits up to 15 s for an event, skipping others.</summary>
        public bool WaitFor(string expected)
        {
            var until = DateTime.UtcNow.AddSeconds(15);
            while (Events.TryTake(out string e, Math.Max(0, (int)(until - DateTime.UtcNow).TotalMilliseconds)))
            {
                if (e == expected)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
