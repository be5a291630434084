// Replacement for the vendor's own IQs in its agsXMPP build (not served): the req payload with params/action in and code/resp out, and the IQ that carries it.
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.iq
{
    /// <summary>The namespaces of the vendor's req payloads; the server module answers in the same ones.</summary>
    public static class VendorUri
    {
        public const string GROUP = "com:jalneza:group";
        public const string ORGANIZATION = "com:jalneza:organization";
        public const string USER_INITIAL_DATA = "com:jalneza:userinitialdata";
        public const string OFFLINE_MESSAGE = "com:jalneza:offlinemessage";
        public const string USERINFO = "com:jalneza:userinfo";
        public const string UPDATE_USERINFO = "com:jalneza:updateuserinfo";
        public const string USER_STATUS = "com:jalneza:userstatus";
        public const string RECEIPT = "com:jalneza:receipt";
        public const string NOTICE = "com:jalneza:notice";
    }

    /// <summary>A req element: the request sets Action and Params (JSON), the reply carries Code and Resp (JSON).</summary>
    public class VendorReq : Element
    {
        public VendorReq(string ns)
        {
            TagName = "req";
            Namespace = ns;
        }

        public string Action
        {
            get { return GetTag("action"); }
            set { SetTag("action", value); }
        }

        public string Params
        {
            get { return GetTag("params"); }
            set { SetTag("params", value); }
        }

        public string Code
        {
            get { return GetTag("code"); }
            set { SetTag("code", value); }
        }

        public string Resp
        {
            get { return GetTag("resp"); }
            set { SetTag("resp", value); }
        }
    }

    /// <summary>An IQ carrying a T payload as its req.</summary>
    public class VendorIq<T> : IQ where T : VendorReq, new()
    {
        private readonly T _req = new T();

        /// <summary>Each request gets its own id, which the reply is matched on.</summary>
        public VendorIq()
        {
            base.Req = _req;
            GenerateId();
        }

        public new T Req
        {
            get { return _req; }
        }
    }
}

namespace agsXMPP.protocol.iq.group
{
    public class Group : VendorReq
    {
        public Group() : base(VendorUri.GROUP)
        {
        }
    }

    public class GroupIq : VendorIq<Group>
    {
    }
}

namespace agsXMPP.protocol.iq.organization
{
    public class Organization : VendorReq
    {
        public Organization() : base(VendorUri.ORGANIZATION)
        {
        }
    }

    public class OrganizationIq : VendorIq<Organization>
    {
    }
}

namespace agsXMPP.protocol.iq.UserInitialData
{
    public class UserInitialData : VendorReq
    {
        public UserInitialData() : base(VendorUri.USER_INITIAL_DATA)
        {
        }
    }

    public class UserInitialDataIq : VendorIq<UserInitialData>
    {
    }
}

namespace agsXMPP.protocol.iq.offlineMessage
{
    public class OfflineMessageData : VendorReq
    {
        public OfflineMessageData() : base(VendorUri.OFFLINE_MESSAGE)
        {
        }
    }

    public class OfflineMessageIq : VendorIq<OfflineMessageData>
    {
    }
}

namespace agsXMPP.protocol.iq.userinfo
{
    public class Userinfo : VendorReq
    {
        public Userinfo() : base(VendorUri.USERINFO)
        {
        }
    }

    public class UserinfoIq : VendorIq<Userinfo>
    {
    }

    public class UpdateUserinfo : VendorReq
    {
        public UpdateUserinfo() : base(VendorUri.UPDATE_USERINFO)
        {
        }
    }

    public class UpdateUserinfoIq : VendorIq<UpdateUserinfo>
    {
    }
}

namespace AgsXmpp.protocol.iq.userinfo
{
    using agsXMPP.protocol.iq;

    public class UserStatus : VendorReq
    {
        public UserStatus() : base(VendorUri.USER_STATUS)
        {
        }
    }

    public class UserStatusIq : VendorIq<UserStatus>
    {
    }
}
