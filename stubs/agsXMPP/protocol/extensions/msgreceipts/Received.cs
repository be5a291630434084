// Replacement for agsXMPP's message receipt element (vendor build not served): XEP-0184 received.
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.extensions.msgreceipts
{
    public class Received : Element
    {
        public Received()
        {
            TagName = "received";
            Namespace = "urn:xmpp:receipts";
        }
    }
}
