/*
 * SASL mechanism that authenticates with a PLAIN Auth element. Init sends it at once, carrying
 * base64 of UTF-8 "username\0username\0encoded password". Parse ignores the server's replies.
 */
using agsXMPP;
using agsXMPP.protocol.sasl;
using agsXMPP.sasl;
using agsXMPP.Xml.Dom;
using System;
using System.Text;
using WelriLix.Common;

namespace WelriLix.agsXMPPNet.MessengerPlain
{
    class MessengerPlainMechanism : agsXMPP.sasl.Mechanism
    {
        private XmppClientConnection m_XmppClient;

        public MessengerPlainMechanism()
        {
        }

        public override void Init(XmppClientConnection con)
        {
            this.m_XmppClient = con;
            Auth auth = new Auth(MechanismType.PLAIN, Message());
            this.m_XmppClient.Send(auth);
        }

        public override void Parse(Node e)
        {
        }

        private string Message()
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append(base.Username);
                stringBuilder.Append("\0");
                stringBuilder.Append(base.Username);
                stringBuilder.Append("\0");
                using (EncryptHelper encrypt = new EncryptHelper())
                {
                    // base.Password is overwritten with its encoded form, and that form is what
                    // the next line appends.
                    base.Password = encrypt.Encode(base.Password, "ENCRYPTION_KEY_PLACEHOLDER");
                }

                stringBuilder.Append(base.Password);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(stringBuilder.ToString());
                return Convert.ToBase64String(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("错误PlainMechanism.Message" + ex?.ToString());
            }

            // After any exception the payload is empty, and Init still sends the Auth with it.
            return string.Empty;
        }
    }
}
