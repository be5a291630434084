/*
 * Raises a subject change for any message that has a subject and ends the chain. Such a message's
 * body is therefore never delivered as a chat message.
 */
using agsXMPP.protocol.client;

namespace CenterMeetingLibrary.MessageRoute
{
    public  class UpdateSubjectRoute: RouteBase<Message>
    {
        public UpdateSubjectRoute(XmppClient xmppClient) : base(xmppClient)
        {
        }

        public override void Invoke(Message msg)
        {
            if (msg.Subject==null)
            {
                return;
            }
           
            _xmppClient.ReceiveUpdateSubject(msg.Subject);

            IsCancel = true;
        }
    }
}
