/*
 * An XML element in a fixed namespace that carries item, resource, chat type, chat id and message
 * id as child tags. Each property reads or writes its own child tag directly, so the properties
 * can be set in any order.
 */
using agsXMPP.protocol.client;
using agsXMPP.Xml.Dom;

namespace AgsXmpp.protocol.extensions.revoke
{
    public class Revoke : Element
    {
        public Revoke()
        {
            TagName = "unmark ";
            Namespace = "com:jalneza:chathistory";
        }


        public string Item
        {
            get { return GetTag("item"); }
            set { SetTag("item", value); }
        }

        public string Res
        {
            get { return GetTag("res"); }
            set { SetTag("res", value); }
        }

		public MessageType Type
		{
			get
			{
				var value = GetTag("chatType");
				// A missing or empty chatType tag reads as MessageType.error; otherwise
				// Enum.TryParse accepts either a member name or a numeric string.
				if (string.IsNullOrEmpty(value))
				{
					return MessageType.error;
				}
				else
				{
					MessageType messageType = MessageType.error;
					System.Enum.TryParse<MessageType>(value, out messageType);
					return messageType;
				}
			}
			set
			{
				this.SetTag("chatType", value.GetHashCode());
			}
		}

		public string ChatId
		{
			get { return GetTag("chatId"); }
			set { SetTag("chatId", value); }
		}

		public string MsgId
		{
			get { return GetTag("msgId"); }
			set { SetTag("msgId", value); }
		}
	}
}
