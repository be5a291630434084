// Replacement for agsXMPP's IQ stanza with the vendor's req and notice payloads (vendor build not served).
using agsXMPP.protocol.Base;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.client
{
    public class IQ : Stanza
    {
        public IQ()
        {
            TagName = "iq";
            Namespace = "jabber:client";
        }

        public IQ(IqType type) : this()
        {
            Type = type;
        }

        public IQ(IqType type, Jid to, Jid from) : this(type)
        {
            To = to;
            From = from;
        }

        public IqType Type
        {
            get
            {
                IqType t;
                System.Enum.TryParse(GetAttribute("type"), out t);
                return t;
            }
            set { SetAttribute("type", value.ToString()); }
        }

        /// <summary>The query child.</summary>
        public Element Query
        {
            get { return SelectSingleElement("query"); }
            set { Replace("query", value); }
        }

        /// <summary>The vendor's request/reply payload: the req child.</summary>
        public Element Req
        {
            get { return SelectSingleElement("req"); }
            set { Replace("req", value); }
        }

        /// <summary>The vendor's pushed notice: the notice child.</summary>
        public Element Notice
        {
            get { return SelectSingleElement("notice"); }
            set { Replace("notice", value); }
        }

        public Error Error
        {
            get { return SelectSingleElement<Error>(); }
        }

        private void Replace(string tag, Element value)
        {
            RemoveTag(tag);
            if (value != null)
            {
                AddChild(value);
            }
        }
    }
}
