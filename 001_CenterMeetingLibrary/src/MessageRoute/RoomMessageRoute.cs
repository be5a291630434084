/*
 * Passes chat and groupchat bodies to XmppClient and ends the chain. Other message types, and
 * messages with no body, go on to later routes.
 */
using agsXMPP.protocol.client;
using System;

namespace CenterMeetingLibrary.MessageRoute
{
   public  class RoomMessageRoute:RouteBase<Message>
    {
        public RoomMessageRoute(XmppClient xmppClient) : base(xmppClient)
        {
        }

        public override void Invoke(Message msg)
        {
            if(msg.Type!=MessageType.chat && msg.Type != MessageType.groupchat)
            {
                return;
            }
            if(msg.Body==null)
            {
                return;
            }

            // The sender's resource is the occupant part of the room JID. isPrivate is true only
            // for type chat.
            _xmppClient.ReceiveMessage(msg.From.Resource, msg.Body, msg.Type == MessageType.chat);

            IsCancel = true;
        }
    }
}
