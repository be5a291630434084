// Replacement for the vendor's message receipt in its agsXMPP build (not served): the req the server sends back for a message it took.
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.receipt
{
    public class Receipt : Element
    {
        public Receipt()
        {
            TagName = "req";
            Namespace = VendorUri.RECEIPT;
        }

        /// <summary>The id of the message the receipt is for.</summary>
        public string Id
        {
            get { return GetTag("id"); }
            set { SetTag("id", value); }
        }

        /// <summary>The time the server took the message.</summary>
        public string SendTime
        {
            get { return GetTag("sendTime"); }
            set { SetTag("sendTime", value); }
        }
    }
}
