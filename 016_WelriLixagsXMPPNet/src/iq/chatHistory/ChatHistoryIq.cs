/*
 * Wraps a ChatHistory element in an IQ stanza: each constructor chains to the parameterless one,
 * which installs the element as payload and generates an id, then sets type, recipient and sender
 * as given.
 */
using System;
using System.Linq;
using agsXMPP;
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace WelriLix.agsXMPPNet.iq.chatHistory
{
    public class ChatHistoryIq : IQ
    {
        private ChatHistory m_group = new ChatHistory();

        public ChatHistoryIq()
        {
            base.Req = m_group;
            GenerateId();
        }

        public ChatHistoryIq(IqType type) : this()
        {
            Type = type;
        }

        public ChatHistoryIq(IqType type, Jid to) : this(type)
        {
            To = to;
        }

        public ChatHistoryIq(IqType type, Jid to, Jid from) : this(type, to)
        {
            From = from;
        }

        /// <summary>
        /// Hides the base Req so callers get the payload typed as ChatHistory.
        /// </summary>
        public ChatHistory Req
        {
            get { return m_group; }
        }
    }
}
