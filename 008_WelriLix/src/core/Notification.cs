/*
 * Carries one notification: a type string, an untyped body and an optional XMPPMsgType, each set
 * only by a constructor and returned unchanged by its getter.
 */
namespace WelriLix.core
{
    public class Notification : INotification
    {
        readonly string _type;
        readonly object _body;
        /// <summary>
        /// Not readonly, and not set by the two-argument constructor, so it then holds the enum's
        /// default value.
        /// </summary>
        XMPPMsgType _xmpp;
        public Notification(string type, object bd)
        {
            this._type = type;
            this._body = bd;
        }
        public Notification(string type, object bd, XMPPMsgType xp)
        {
            this._type = type;
            this._body = bd;
            this._xmpp = xp;
        }

        public object GetBody()
        {
            return this._body;
        }

        public string GetNotificationType()
        {
            return this._type;
        }

        public XMPPMsgType GetXMPPType()
        {
            return this._xmpp;
        }
    }
}
