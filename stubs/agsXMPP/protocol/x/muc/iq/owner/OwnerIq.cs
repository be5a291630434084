// Replacement for agsXMPP's MUC owner IQ (vendor build not served): the room owner's query.
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.x.muc.iq.owner
{
    public class Owner : Element
    {
        public Owner()
        {
            TagName = "query";
            Namespace = Uri.MUC_OWNER;
        }
    }

    public class OwnerIq : IQ
    {
        private readonly Owner _owner = new Owner();

        public OwnerIq()
        {
            base.Query = _owner;
            GenerateId();
        }

        public OwnerIq(IqType type, Jid to, Jid from) : this()
        {
            Type = type;
            To = to;
            From = from;
        }

        public new Owner Query
        {
            get { return _owner; }
        }
    }
}
