// Replacement for agsXMPP's MUC elements (vendor build not served): the x elements of XEP-0045 presences.
using System;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.x.muc
{
    public enum Role
    {
        none,
        visitor,
        participant,
        moderator
    }

    public enum Affiliation
    {
        none,
        owner,
        admin,
        member,
        outcast
    }

    /// <summary>
    /// This stub names only codes 110 and 201, whereas agsXMPP's enum names many more. Any other
    /// number still parses through the cast at 779, into an unnamed value.
    /// </summary>
    public enum StatusCode
    {
        Unknown = -1,
        SelfPresence = 110,
        NewRoom = 201
    }

    /// <summary>The x element a client sends with the presence that enters a room.</summary>
    public class Muc : Element
    {
        public Muc()
        {
            TagName = "x";
            Namespace = Uri.MUC;
        }
    }

    /// <summary>The x element of a room's presence about an occupant.</summary>
    public class User : Element
    {
        public User()
        {
            TagName = "x";
            Namespace = Uri.MUC_USER;
        }

        public Item Item
        {
            get { return SelectSingleElement<Item>(); }
        }
    }

    public class Item : Element
    {
        public Item()
        {
            TagName = "item";
            Namespace = Uri.MUC_USER;
        }

        public Jid Jid
        {
            get
            {
                var value = GetAttribute("jid");
                return value == null ? null : new Jid(value);
            }
            set { SetAttribute("jid", value?.ToString()); }
        }

        public string Nickname
        {
            get { return GetAttribute("nick"); }
            set { SetAttribute("nick", value); }
        }

        public Role Role
        {
            get
            {
                Role r;
                return Enum.TryParse(GetAttribute("role"), out r) ? r : Role.none;
            }
            set { SetAttribute("role", value.ToString()); }
        }

        public Affiliation Affiliation
        {
            get
            {
                Affiliation a;
                return Enum.TryParse(GetAttribute("affiliation"), out a) ? a : Affiliation.none;
            }
            set { SetAttribute("affiliation", value.ToString()); }
        }
    }

    public class Status : Element
    {
        public Status()
        {
            TagName = "status";
            Namespace = Uri.MUC_USER;
        }

        public StatusCode Code
        {
            get
            {
                int code;
                return int.TryParse(GetAttribute("code"), out code) ? (StatusCode)code : StatusCode.Unknown;
            }
            set { SetAttribute("code", (int)value); }
        }
    }

    internal static class Uri
    {
        public const string MUC = "http://jabber.org/protocol/muc";
        public const string MUC_USER = "http://jabber.org/protocol/muc#user";
        public const string MUC_OWNER = "http://jabber.org/protocol/muc#owner";
    }
}
