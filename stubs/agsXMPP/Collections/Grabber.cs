// Replacement for agsXMPP's MessageGrabber and PresenceGrabber (vendor build not served): hand stanzas from a Jid to a callback.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using agsXMPP.protocol.client;

namespace agsXMPP
{
    public delegate void MessageCB(object sender, Message msg, object data);

    public delegate void PresenceCB(object sender, Presence pres, object data);
}

namespace agsXMPP.Collections
{
    public abstract class Grabber<TStanza, TCallback>
    {
        private class Entry
        {
            public Jid Jid;
            public IComparer Comparer;
            public TCallback Callback;
            public object Data;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        /// <summary>Calls cb for every stanza whose From compares equal to jid under comparer.</summary>
        public void Add(Jid jid, IComparer comparer, TCallback cb, object data)
        {
            lock (_entries)
            {
                _entries.RemoveAll(e => e.Jid.ToString() == jid.ToString());
                _entries.Add(new Entry { Jid = jid, Comparer = comparer, Callback = cb, Data = data });
            }
        }

        public void Remove(Jid jid)
        {
            lock (_entries)
            {
                _entries.RemoveAll(e => e.Jid.ToString() == jid.ToString());
            }
        }

        public void Clear()
        {
            lock (_entries)
            {
                _entries.Clear();
            }
        }

        /// <summary>
        /// Stanzas reach a grabber only through this call. agsXMPP's grabbers subscribe themselves
        /// to the connection passed to their constructor.
        /// </summary>
        internal void Handle(object sender, TStanza stanza, Jid from)
        {
            if (from == null)
            {
                return;
            }
            List<Entry> matches;
            lock (_entries)
            {
                matches = _entries.Where(e => (e.Comparer ?? new BareJidComparer()).Compare(e.Jid, from) == 0).ToList();
            }
            foreach (var e in matches)
            {
                Invoke(e.Callback, sender, stanza, e.Data);
            }
        }

        protected abstract void Invoke(TCallback cb, object sender, TStanza stanza, object data);
    }

    public class MessageGrabber : Grabber<Message, MessageCB>
    {
        protected override void Invoke(MessageCB cb, object sender, Message stanza, object data)
        {
            cb(sender, stanza, data);
        }
    }

    public class PresenceGrabber : Grabber<Presence, PresenceCB>
    {
        protected override void Invoke(PresenceCB cb, object sender, Presence stanza, object data)
        {
            cb(sender, stanza, data);
        }
    }
}
