/*
 * Outgoing room actions for XmppClient: joining, leaving, configuring a new room, changing the
 * subject, sending group and private messages, and reconnecting after a NotFound error. Each send
 * builds one stanza addressed with XmppClient's JIDs and sends it on the current connection, so
 * Login must have run first.
 */
using agsXMPP.protocol.client;
using agsXMPP.protocol.x.data;
using agsXMPP.protocol.x.muc;
using agsXMPP.protocol.x.muc.iq.owner;
using agsXMPP.Xml.Dom;
using System;

namespace CenterMeetingLibrary
{
    public static class XmppExtensions
    {


        public static void EnterRoom(this XmppClient xmppClient)
        {
            // Presence sent to your own occupant JID with an empty muc child is the standard MUC
            // join; the resource becomes this user's nickname.
            var pres = new Presence();
            pres.To = xmppClient.RoomJid;
            var muc = new Muc();
            pres.AddChild(muc);
            xmppClient.Xmpp.Send(pres);
        }

        public static void LeaveRoom(this XmppClient xmppClient)
        {
            var pres = new Presence();
            pres.From = xmppClient.UserJid;
            pres.To = xmppClient.RoomJid;
            pres.Type = PresenceType.unavailable;//离开房间
            xmppClient.Xmpp.Send(pres);
        }

        public static void SendCreateRoomSubmitIq(this XmppClient xmppClient)
        {
            // Submitting an empty form accepts the server's default configuration, which unlocks a
            // newly created room.
            var owner = new OwnerIq(agsXMPP.protocol.client.IqType.set, xmppClient.RoomBareJid, xmppClient.UserJid);//表单问题接口
            var data = new Data(agsXMPP.protocol.x.data.XDataFormType.submit);//创建表单
            owner.Query.AddChild(data);
            xmppClient.Xmpp.Send(owner);//本例只创建房间立即成功的情况
        }

        public static void UpdateSubject(this XmppClient xmppClient,string subject)
        {
            var message = new Message(xmppClient.RoomBareJid, xmppClient.UserJid)
            {
                Type = MessageType.groupchat,
                Subject = subject
            };
            xmppClient.Xmpp.Send(message);
        }

        public static void SendMessage(this XmppClient xmppClient, string  msgBody)
        {
            var message = new Message(xmppClient.RoomBareJid, xmppClient.UserJid,MessageType.groupchat,msgBody);
          
            xmppClient.Xmpp.Send(message);
        }


        public static void SendPrivateMessage(this XmppClient xmppClient, string msgBody,string toUserId)
        {
            // Private messages go to the occupant JID as type chat, which RoomMessageRoute reports
            // with isPrivate set to true.
            var message = new Message(xmppClient.RoomJidUser(toUserId), xmppClient.UserJid, MessageType.chat, msgBody);

            xmppClient.Xmpp.Send(message);
        }



        public static void LoginError404(this XmppClient xmppClient)
        {
            // Reopens the same connection on a pool thread after a 50 ms pause, so the route that
            // calls this returns before the reconnect starts.
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                System.Threading.Thread.Sleep(50);
                xmppClient.Xmpp.Open();
            });
        }
    }
}
