/*
 * First route in the message chain: any message with an error element stops the chain here and is
 * otherwise ignored.
 */
using agsXMPP.protocol.client;

namespace CenterMeetingLibrary.MessageRoute
{
    internal class ErrorMessageRoute : RouteBase<Message>
    {
        public ErrorMessageRoute(XmppClient xmppClient) : base(xmppClient)
        {
        }

        public override void Invoke(Message msg)
        {
            if(msg.Error!=null)
            {
                IsCancel = true;
            }
        }
    }
}
