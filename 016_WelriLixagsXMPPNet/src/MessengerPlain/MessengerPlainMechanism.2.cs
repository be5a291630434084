/*
 * Sends SASL PLAIN credentials over an XMPP connection: Init keeps the connection, builds the
 * payload and sends one PLAIN auth element, while Parse ignores server replies. The payload is the
 * username, NUL, the username again, NUL, then the password as encoded by EncryptHelper, all UTF-8
 * encoded and Base64-wrapped.
 */
using System;
using System.Linq;
using System.Text;
using agsXMPP;
using agsXMPP.protocol.sasl;
using agsXMPP.sasl;
using System.Security.Cryptography;
using agsXMPP.Xml.Dom;
using WelriLix.Common;

namespace WelriLix.agsXMPPNet.MessengerPlain
{
    internal class MessengerPlainMechanism : Mechanism
    {
        private XmppClientConnection m_XmppClient;
        public MessengerPlainMechanism()
        {

        }

        public override void Init(XmppClientConnection con)
        {
            m_XmppClient = con;
            Auth auth = new Auth(MechanismType.PLAIN, Message());

            m_XmppClient.Send(auth);
        }
        
        public override void Parse(Node e)
        {
           
        }

        private string Message()
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(base.Username);
                sb.Append('\0');
                sb.Append(base.Username);
                sb.Append('\0');

                using (EncryptHelper eh = new EncryptHelper())
                {
                    // The encoded value overwrites base.Password itself, not only the copy placed
                    // in the payload.
                    base.Password = eh.Encode(base.Password, "ENCRYPT_KEY_PLACEHOLDER");
                }

                sb.Append(base.Password);
                sb.ToString();

                byte[] bmsg = Encoding.UTF8.GetBytes(sb.ToString());

                return Convert.ToBase64String(bmsg, 0, bmsg.Length);
            }
            catch (Exception ex)
            {
                // On any failure the error is logged and the empty string is returned, so Init
                // sends an auth element with an empty payload.
                LogHelper.WriteLog("错误PlainMechanism.Message" + ex);
            }

            return string.Empty;
        } 
    }
}
