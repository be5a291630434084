// Replacement for agsXMPP's data form (vendor build not served): the jabber:x:data x element.
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.x.data
{
    public enum XDataFormType
    {
        form,
        submit,
        cancel,
        result
    }

    public class Data : Element
    {
        public Data()
        {
            TagName = "x";
            Namespace = "jabber:x:data";
        }

        public Data(XDataFormType type) : this()
        {
            Type = type;
        }

        public XDataFormType Type
        {
            get
            {
                XDataFormType t;
                System.Enum.TryParse(GetAttribute("type"), out t);
                return t;
            }
            set { SetAttribute("type", value.ToString()); }
        }
    }
}
