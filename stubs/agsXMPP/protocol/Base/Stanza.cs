// Replacement for agsXMPP's stanza base (vendor build not served): to, from and id of message, presence and iq.
using System;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.Base
{
    public abstract class Stanza : Element
    {
        public Jid To
        {
            get { return AsJid(GetAttribute("to")); }
            set { SetAttribute("to", value?.ToString()); }
        }

        public Jid From
        {
            get { return AsJid(GetAttribute("from")); }
            set { SetAttribute("from", value?.ToString()); }
        }

        public string Id
        {
            get { return GetAttribute("id"); }
            set { SetAttribute("id", value); }
        }

        public void GenerateId()
        {
            GenerateId("agsXMPP");
        }

        /// <summary>Gives the stanza an id unique among all clients (message ids name a message to the server and to every client), starting with prefix.</summary>
        internal void GenerateId(string prefix)
        {
            Id = prefix + "_" + Guid.NewGuid().ToString("N");
        }

        /// <summary>Sets the child's text, or removes the child for null.</summary>
        protected void SetOrRemoveTag(string tag, string value)
        {
            if (value == null)
            {
                RemoveTag(tag);
            }
            else
            {
                SetTag(tag, value);
            }
        }

        private static Jid AsJid(string value)
        {
            return value == null ? null : new Jid(value);
        }
    }
}
