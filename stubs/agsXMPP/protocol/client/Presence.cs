// Replacement for agsXMPP's Presence stanza (vendor build not served).
using agsXMPP.protocol.Base;

namespace agsXMPP.protocol.client
{
    public class Presence : Stanza
    {
        public Presence()
        {
            TagName = "presence";
            Namespace = "jabber:client";
        }

        public PresenceType Type
        {
            get
            {
                PresenceType t;
                var value = GetAttribute("type");
                return value != null && System.Enum.TryParse(value, out t) ? t : PresenceType.available;
            }
            set
            {
                if (value == PresenceType.available)
                {
                    RemoveAttribute("type");
                }
                else
                {
                    SetAttribute("type", value.ToString());
                }
            }
        }

        public ShowType Show
        {
            get
            {
                ShowType t;
                var value = GetTag("show");
                return value != null && System.Enum.TryParse(value, out t) ? t : ShowType.NONE;
            }
            set
            {
                if (value == ShowType.NONE)
                {
                    RemoveTag("show");
                }
                else
                {
                    SetTag("show", value.ToString());
                }
            }
        }

        public string Status
        {
            get { return GetTag("status"); }
            set { SetOrRemoveTag("status", value); }
        }

        public Error Error
        {
            get { return SelectSingleElement<Error>(); }
        }

        /// <summary>The MUC user element of a presence from a room.</summary>
        public x.muc.User MucUser
        {
            get { return SelectSingleElement<x.muc.User>(); }
        }
    }
}
