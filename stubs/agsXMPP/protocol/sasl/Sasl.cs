// Replacement for agsXMPP's SASL elements (vendor build not served): auth, response, challenge, success and failure.
using System;
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.sasl
{
    /// <summary>
    /// This stub lists five mechanisms, whereas agsXMPP lists many more, such as GSSAPI or
    /// CRAM-MD5. Names outside this list become NONE at 557 here.
    /// </summary>
    public enum MechanismType
    {
        NONE = 0,
        PLAIN,
        ANONYMOUS,
        DIGEST_MD5,
        X_GOOGLE_TOKEN
    }

    /// <summary>A mechanism offered in the stream features.</summary>
    public class Mechanism : Element
    {
        public Mechanism()
        {
            TagName = "mechanism";
            Namespace = Uri.SASL;
        }

        /// <summary>The name a mechanism has on the wire: PLAIN, ANONYMOUS, DIGEST-MD5, ...</summary>
        public static string GetMechanismName(MechanismType mechanism)
        {
            return mechanism == MechanismType.NONE ? null : mechanism.ToString().Replace('_', '-');
        }

        public static MechanismType GetMechanismType(string name)
        {
            MechanismType t;
            return name != null && Enum.TryParse(name.Replace('-', '_'), out t) ? t : MechanismType.NONE;
        }
    }

    public class Auth : Element
    {
        public Auth()
        {
            TagName = "auth";
            Namespace = Uri.SASL;
        }

        public Auth(MechanismType type) : this()
        {
            SetAttribute("mechanism", Mechanism.GetMechanismName(type));
        }

        public Auth(MechanismType type, string text) : this(type)
        {
            Value = text;
        }
    }

    public class Response : Element
    {
        public Response()
        {
            TagName = "response";
            Namespace = Uri.SASL;
        }

        public Response(string text) : this()
        {
            Value = text;
        }
    }

    public class Challenge : Element
    {
        public Challenge()
        {
            TagName = "challenge";
            Namespace = Uri.SASL;
        }
    }

    public class Success : Element
    {
        public Success()
        {
            TagName = "success";
            Namespace = Uri.SASL;
        }
    }

    public class Failure : Element
    {
        public Failure()
        {
            TagName = "failure";
            Namespace = Uri.SASL;
        }
    }

    internal static class Uri
    {
        public const string SASL = "urn:ietf:params:xml:ns:xmpp-sasl";
    }
}
