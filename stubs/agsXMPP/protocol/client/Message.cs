// Replacement for agsXMPP's Message stanza with the vendor's members (vendor build not served).
using agsXMPP.protocol.Base;
using agsXMPP.protocol.extensions.msgreceipts;

namespace agsXMPP.protocol.client
{
    public class Message : Stanza
    {
        /// <summary>A new message gets an id at once; sent messages and their receipts are matched on it.</summary>
        public Message()
        {
            TagName = "message";
            Namespace = "jabber:client";
            GenerateId();
        }

        /// <summary>The id starts with the sender's resource, so a client knows its own messages when the room echoes them.</summary>
        public Message(Jid to, Jid from) : this()
        {
            To = to;
            From = from;
            if (from != null && !string.IsNullOrEmpty(from.Resource))
            {
                GenerateId(from.Resource);
            }
        }

        public Message(Jid to, Jid from, MessageType type, string body) : this(to, from)
        {
            Type = type;
            Body = body;
        }

        public MessageType Type
        {
            get
            {
                MessageType t;
                var value = GetAttribute("type");
                return value != null && System.Enum.TryParse(value, out t) ? t : MessageType.normal;
            }
            set
            {
                if (value == MessageType.normal)
                {
                    RemoveAttribute("type");
                }
                else
                {
                    SetAttribute("type", value.ToString());
                }
            }
        }

        public string Body
        {
            get { return GetTag("body"); }
            set { SetOrRemoveTag("body", value); }
        }

        public string Subject
        {
            get { return GetTag("subject"); }
            set { SetOrRemoveTag("subject", value); }
        }

        /// <summary>The broadcast recipients (vendor).</summary>
        public string Recipient
        {
            get { return GetTag("recipient"); }
            set { SetOrRemoveTag("recipient", value); }
        }

        /// <summary>The time the server took the message (vendor).</summary>
        public string SendTime
        {
            get { return GetTag("sendTime"); }
            set { SetOrRemoveTag("sendTime", value); }
        }

        public Error Error
        {
            get { return SelectSingleElement<Error>(); }
        }

        public Received Received
        {
            get { return SelectSingleElement<Received>(); }
        }
    }
}
