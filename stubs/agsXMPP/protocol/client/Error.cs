// Replacement for agsXMPP's stanza error (vendor build not served): the error child of a stanza.
using agsXMPP.Xml.Dom;

namespace agsXMPP.protocol.client
{
    public class Error : Element
    {
        public Error()
        {
            TagName = "error";
            Namespace = "jabber:client";
        }

        /// <summary>The legacy code attribute, or the code that the error's condition element stands for.</summary>
        public ErrorCode Code
        {
            get
            {
                var code = GetAttributeInt("code");
                if (code != 0)
                {
                    return (ErrorCode)code;
                }
                // Unlike agsXMPP, whose Code reads only the code attribute, this stub falls back
                // to condition children. The first listed condition in child order wins, and an
                // unlisted condition gives 0.
                foreach (var c in ChildNodes)
                {
                    switch (c.TagName)
                    {
                        case "bad-request": return ErrorCode.BadRequest;
                        case "not-authorized": return ErrorCode.Unauthorized;
                        case "forbidden": return ErrorCode.Forbidden;
                        case "item-not-found": return ErrorCode.NotFound;
                        case "not-allowed": return ErrorCode.NotAllowed;
                        case "not-acceptable": return ErrorCode.NotAcceptable;
                        case "registration-required": return ErrorCode.RegistrationRequired;
                        case "conflict": return ErrorCode.Conflict;
                        case "internal-server-error": return ErrorCode.InternalServerError;
                        case "feature-not-implemented": return ErrorCode.NotImplemented;
                        case "service-unavailable": return ErrorCode.ServiceUnavailable;
                    }
                }
                return 0;
            }
            set { SetAttribute("code", (int)value); }
        }
    }
}
