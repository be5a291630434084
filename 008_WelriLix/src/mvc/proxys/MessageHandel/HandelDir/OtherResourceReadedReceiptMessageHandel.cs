/*
 * Claims body-less messages that carry a delivery receipt. It reads the receipt's id and type
 * attributes and records them in the message cache through SetOtherResourceReceipt. Messages with
 * a body or without a receipt are left unclaimed.
 */
using agsXMPP.protocol.client;
using WelriLix.PlainObject.Enum;
using WelriLix.proxys;

namespace WelriLix.mvc.proxys.MessageHandel.HandelDir
{
    /// <summary>
    /// 其它资源阅读回执
    /// </summary>
    public class OtherResourceReadedReceiptMessageHandel : IMessageHandel
    {
        public void Handel(MessageContext msgContext)
        {
            msgContext.IsBreak = Receipt(msgContext.Message);
        }

        #region private method

        private bool Receipt(Message msg)
        {
            // Only a message with no body and a Received element is treated as a receipt; a
            // receipt that arrives with a body is not handled here.
            if (msg.Body == null && msg.Received != null)
            {
                var received = msg.SelectSingleElement<agsXMPP.protocol.extensions.msgreceipts.Received>();
                var id = received.GetAttribute("id");
                var typeString = received.GetAttribute("type");
                // An absent or unparsable type attribute leaves Unknown (the enum default).
                var type = ReceiveReceiptType.Unknown;
                System.Enum.TryParse(typeString, out type);
                MessageCatcheProxy.Instance.SetOtherResourceReceipt(id, type);
                // Returning true sets IsBreak even when the type could not be parsed.
                return true;
            }
            return false;
        }

        #endregion
    }
}
