// Replacement for agsXMPP's ElementFactory (vendor build not served): maps tag and namespace of a parsed element to its class.
using System;
using System.Collections.Generic;
using agsXMPP.Xml.Dom;

namespace agsXMPP.Factory
{
    public static class ElementFactory
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        /// <summary>
        /// Far fewer pairs are registered here than in agsXMPP's own factory, so any other tag and
        /// namespace comes back as a plain Element.
        /// </summary>
        static ElementFactory()
        {
            AddElementType("message", "jabber:client", typeof(protocol.client.Message));
            AddElementType("presence", "jabber:client", typeof(protocol.client.Presence));
            AddElementType("iq", "jabber:client", typeof(protocol.client.IQ));
            AddElementType("error", "jabber:client", typeof(protocol.client.Error));
            AddElementType("x", "http://jabber.org/protocol/muc", typeof(protocol.x.muc.Muc));
            AddElementType("x", "http://jabber.org/protocol/muc#user", typeof(protocol.x.muc.User));
            AddElementType("item", "http://jabber.org/protocol/muc#user", typeof(protocol.x.muc.Item));
            AddElementType("status", "http://jabber.org/protocol/muc#user", typeof(protocol.x.muc.Status));
            AddElementType("query", "http://jabber.org/protocol/muc#owner", typeof(protocol.x.muc.iq.owner.Owner));
            AddElementType("x", "jabber:x:data", typeof(protocol.x.data.Data));
            AddElementType("received", "urn:xmpp:receipts", typeof(protocol.extensions.msgreceipts.Received));
            AddElementType("mechanism", "urn:ietf:params:xml:ns:xmpp-sasl", typeof(protocol.sasl.Mechanism));
            AddElementType("challenge", "urn:ietf:params:xml:ns:xmpp-sasl", typeof(protocol.sasl.Challenge));
            AddElementType("success", "urn:ietf:params:xml:ns:xmpp-sasl", typeof(protocol.sasl.Success));
            AddElementType("failure", "urn:ietf:params:xml:ns:xmpp-sasl", typeof(protocol.sasl.Failure));
            AddElementType("req", protocol.iq.VendorUri.GROUP, typeof(protocol.iq.group.Group));
            AddElementType("req", protocol.iq.VendorUri.ORGANIZATION, typeof(protocol.iq.organization.Organization));
            AddElementType("req", protocol.iq.VendorUri.USER_INITIAL_DATA, typeof(protocol.iq.UserInitialData.UserInitialData));
            AddElementType("req", protocol.iq.VendorUri.OFFLINE_MESSAGE, typeof(protocol.iq.offlineMessage.OfflineMessageData));
            AddElementType("req", protocol.iq.VendorUri.USERINFO, typeof(protocol.iq.userinfo.Userinfo));
            AddElementType("req", protocol.iq.VendorUri.UPDATE_USERINFO, typeof(protocol.iq.userinfo.UpdateUserinfo));
            AddElementType("req", protocol.iq.VendorUri.USER_STATUS, typeof(AgsXmpp.protocol.iq.userinfo.UserStatus));
            AddElementType("req", protocol.iq.VendorUri.RECEIPT, typeof(protocol.iq.receipt.Receipt));
            AddElementType("notice", protocol.iq.VendorUri.NOTICE, typeof(protocol.iq.notice.Notice));
        }

        public static void AddElementType(string tag, string ns, Type t)
        {
            lock (_types)
            {
                _types[Key(tag, ns)] = t;
            }
        }

        /// <summary>A new element of the class registered for tag and ns, or a plain Element.</summary>
        public static Element GetElement(string prefix, string tag, string ns)
        {
            Type t;
            lock (_types)
            {
                _types.TryGetValue(Key(tag, ns), out t);
            }
            // The prefix argument is ignored, and this stub sets neither the TagName nor the
            // namespace of the element it returns.
            return t == null ? new Element() : (Element)Activator.CreateInstance(t, true);
        }

        private static string Key(string tag, string ns)
        {
            return ns + "\n" + tag;
        }
    }
}
