// Replacement for the vendor's pushed notice in its agsXMPP build (not served): the notice child of a result IQ.
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq.notice
{
    public class Notice : Element
    {
        public Notice()
        {
            TagName = "notice";
            Namespace = VendorUri.NOTICE;
        }

        /// <summary>What the notice is about, e.g. orgUpdate.</summary>
        public string Type
        {
            get { return GetTag("type"); }
            set { SetTag("type", value); }
        }
    }
}
