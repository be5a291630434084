using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using Newtonsoft.Json.Linq;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.Common.Receive;
using WelriLix.ctrol;
using WelriLix.facd;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject.XMPP;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.SQLite;
using TestShared;
using Xunit;

namespace WelriLix.Tests
{
    /// <summary>
    /// The IM between two online users (a group made from the member picker's choice through the program's command and proxies,
    /// and a message to it), against prosody with stubs/prosody's module: the program (in a domain of its own, as
    /// teacher1) and the other member's client (teacher2).
    /// </summary>
    public class GroupChatTests : IClassFixture<TwoUserServers<GroupChatTests.GroupRun>>
    {
        private static readonly TimeSpan Wait = Im.Wait;
        private const string Me = TwoUserRun.Me;
        private const string Other = TwoUserRun.Other;
        private readonly TwoUserServers<GroupRun> _servers;

        public GroupChatTests(TwoUserServers<GroupRun> servers)
        {
            _servers = servers;
        }

        /// <summary>The program's side, in its own domain.</summary>
        public class GroupRun : TwoUserRun
        {
            protected override void Prepare()
            {
                // As App registers it at the start.
                AppFacde.GetInstance().RegistCommand("_groupMemberChanged_iq", typeof(GroupMemberChangedCommand));
            }

            /// <summary>
            /// As the member picker's confirm does for a new group. (Adding it to the program's
            /// group list, GroupFactory, holds WPF images: not under Mono.)
            /// </summary>
            public void CreateGroup(string naturalName, string member)
            {
                var args = new MemberSelectorArgs
                {
                    groupId = null,
                    member = new List<string> { member },
                    isOpenWindowAffterCreateOK = true,
                    naturalName = naturalName,
                    isGroup = true
                };
                AppFacde.GetInstance().SendNotification("_groupMemberChanged_iq", args);
            }

            /// <summary>
            /// Sends to the group as the group window does (ChatMediatorBase.SendMessage): the
            /// typed text split into its parts, encoded, sent through XMPPServerProxy as groupchat.
            /// </summary>
            public string SendGroupMessage(string group, string text)
            {
                var chatType = ChatType.GroupChat;
                var datas = CopyDataHelper.CorrectSendData(ChatProcess2.RegexTextValue(text)).ToList();
                string message = ChatProcess2.EncodeMessage(ref chatType, datas);
                return XMPPServerProxy.Instance.SendMessage(message, group, agsXMPP.protocol.client.MessageType.groupchat, false, null);
            }

            /// <summary>
            /// As the group window's 移出 asks the server (UserGroupTalkingMediator.Kicking_menu_Click). The window's
            /// callback on the reply is not taken: under Mono the program's replies stop once the group's creation
            /// reaches GroupFactory, which holds WPF images.
            /// </summary>
            public void KickOut(string group, string member)
            {
                XMPPServerProxy.Instance.GroupKickOutUser(group, new List<string> { member }, null);
            }

            /// <summary>As the rename window asks the server (UpdateDiscussGroupSubjectMediator), its reply not taken either.</summary>
            public void Rename(string group, string subject)
            {
                XMPPServerProxy.Instance.UpdateGroupSubject(group, subject, null);
            }

            /// <summary>
            /// As the group window's 撤回 does (RichTextboxDecoder.Revoke) for the sent message the window shows from
            /// the cache; whether it is marked revoked there once the server took the revoke.
            /// </summary>
            public bool RevokeOwn(string group, string msgId)
            {
                IChatMessageModel model = MessageCatcheProxy.Instance.GetMessageCache(group).LastModel;
                Assert.Equal(msgId, model.MsgId);
                XMPPServerProxy.Instance.RevokeMessage(model);
                return SpinWait.SpinUntil(() => model.IsRevoke, Wait);
            }

            /// <summary>As the live editor's confirm sends the notice of a saved edit (CreateLiveViewModel.Confirm).</summary>
            public string SendLiveEdit(string group, string mettingId)
            {
                var video = new VideoVo { ActionType = LiveActionType.Edit, MettingId = mettingId, GroupId = group, Subject = "周会" };
                return XmppServerLive.SendLiveMsg(group, video, "会议信息变更").Id;
            }

            /// <summary>
            /// The presenter's own 会议已结束 notice (as XmppServerLive.SendStopLiveMessage makes it), once its receipt
            /// queued it again as received (XMPPServerProxy.XmppClientOnMessageReceipted), modelled as the message
            /// handler models it: its target, its sender and whether it counts as sent.
            /// </summary>
            public string[] OwnRequeuedLiveNotice(string group, string mettingId)
            {
                var video = new VideoVo { ActionType = LiveActionType.Stop, MettingId = mettingId, Presenter = Me, Subject = "周会" };
                agsXMPP.protocol.client.Message msg = XmppServerLive.SendLiveMsg(group, video, "会议已结束");
                Assert.True(SpinWait.SpinUntil(() => msg.SendTime != null, Wait), "no receipt queued it again");
                var model = MessageCatcheProxy.GetChatModel(msg, agsXMPP.protocol.client.MessageType.groupchat);
                return new[] { model.TargetId, model.FromUserNo, model.MessageType.ToString() };
            }
        }

        /// <summary>The group of that name in the other member's group list, once the server made it.</summary>
        private WelriLix.Common.Receive.Group MadeGroup(string naturalName)
        {
            WelriLix.Common.Receive.Group made = null;
            DateTime until = DateTime.Now + Wait;
            while (made == null && DateTime.Now < until)
            {
                XmppIqReturnEventArgs list = XmppClientHelpers.Ask(_servers.OtherClient, () => _servers.OtherClient.GetGroupInfo(), Wait);
                Assert.Equal(IqReceiveStatus.Success, list.Status);
                made = ((JsonUserGroup)list.UserState).LstGroup?.FirstOrDefault(g => g.NaturalName == naturalName);
                if (made == null)
                {
                    Thread.Sleep(200);
                }
            }
            Assert.NotNull(made);
            return made;
        }

        /// <summary>The message of that id, once the other member's client received it.</summary>
        private agsXMPP.protocol.client.Message TakeReceived(string msgId)
        {
            return Im.Take(_servers.Received, m => m.Id == msgId);
        }

        [Fact]
        public void AGroupMessageReachesTheOtherMember()
        {
            _servers.Run.CreateGroup("初二语文组", Other);
            string group = MadeGroup("初二语文组").GroupName;

            string msgId = _servers.Run.SendGroupMessage(group, "明天交作业");

            // From the group's room, as its sender, with the text.
            agsXMPP.protocol.client.Message received = TakeReceived(msgId);
            Assert.Equal(agsXMPP.protocol.client.MessageType.groupchat, received.Type);
            Assert.Equal(group, received.From.User);
            Assert.Equal(Me, received.From.Resource);
            Assert.Equal("明天交作业", ChatProcess2.GetMessageData(received.Body).Content);
        }

        [Fact]
        public void AGroupMessageRevokedByItsSenderIsRevokedOnItsSide()
        {
            _servers.Run.CreateGroup("初二化学组", Other);
            string group = MadeGroup("初二化学组").GroupName;
            string msgId = _servers.Run.SendGroupMessage(group, "这条消息会撤回");
            TakeReceived(msgId);

            Assert.True(_servers.Run.RevokeOwn(group, msgId), "the revoke did not reach the sender's side");
        }

        [Fact]
        public void AMemberKickedOutByAnotherUserIsToldToDropTheGroup()
        {
            _servers.Run.CreateGroup("初二英语组", Other);
            string group = MadeGroup("初二英语组").GroupName;
            // Told first of the new group as its member: what makes XMPPServerProxy fetch a group it does not know.
            Assert.Equal(agsXMPP.protocol.x.muc.Role.participant, Im.Take(_servers.Presences, p => p.From.User == group).MucUser.Item.Role);

            _servers.Run.KickOut(group, Other);

            // From the group's room as the member's own number with role none: what XMPPServerProxy reads to
            // drop the group (GroupFactory, which holds WPF images, does not load under Mono).
            agsXMPP.protocol.client.Presence told = Im.Take(_servers.Presences, p => p.From.User == group);
            Assert.Equal(Other, told.From.Resource);
            Assert.Equal(agsXMPP.protocol.x.muc.Role.none, told.MucUser.Item.Role);
        }

        [Fact]
        public void ARenamedGroupKeepsItsNewNameAndItsMembersHearOfIt()
        {
            _servers.Run.CreateGroup("初二物理组", Other);
            string group = MadeGroup("初二物理组").GroupName;

            _servers.Run.Rename(group, "初二物理备课组");

            // The subject message XMPPServerProxy reads to rename it; the name stays at the next reload.
            agsXMPP.protocol.client.Message told = Im.Take(_servers.Received, m => m.From.User == group && m.Body == null);
            Assert.Equal("初二物理备课组", told.Subject);
            Assert.Equal(group, MadeGroup("初二物理备课组").GroupName);
        }

        [Fact]
        public void ThePresentersOwnLiveNoticeQueuedAgainGoesToItsGroupFromThePresenter()
        {
            _servers.Run.CreateGroup("初二历史组", Other);
            string group = MadeGroup("初二历史组").GroupName;

            Assert.Equal(new[] { group, Me, ChatMesType.SendMeg.ToString() }, _servers.Run.OwnRequeuedLiveNotice(group, "live-stop-1"));
        }

        [Fact]
        public void AnEditedLivesNoticeReachesTheGroupAndStaysInItsChat()
        {
            _servers.Run.CreateGroup("初二数学组", Other);
            string group = MadeGroup("初二数学组").GroupName;

            // The notice goes to the group's room as the editor saves it.
            agsXMPP.protocol.client.Message received = TakeReceived(_servers.Run.SendLiveEdit(group, "live-edit-1"));
            ClientMessageData data = ChatProcess2.GetMessageData(received.Body);
            Assert.Equal(LiveActionType.Edit, data.Video.ActionType);
            Assert.Equal("live-edit-1", data.Video.MettingId);
            // A member's program shows it in the chat as a card, as it does a new live's.
            var model = MessageCatcheProxy.GetChatModel(received, agsXMPP.protocol.client.MessageType.groupchat);
            Assert.False(XmppServerLive.IsLiveTemplateMessage(model, data));
        }
    }
}
