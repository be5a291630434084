/*
 * Builds and sends live-meeting control messages over XMPP, and passes incoming live messages on
 * to listeners. Each Send…Message helper fills a VideoVo with an action type and the fields that
 * action needs, then hands it with a notice text to SendLiveMsg. SendLiveMsg encodes it as a Live
 * chat body, picks three delivery flags from the action type and passes everything to the shared
 * XMPP client. Group-wide events are addressed to the group id, while invitations, requests and
 * replies are addressed to a single user. On the receiving side, IsLiveTemplateMessage first
 * forwards every model through the MvvmLight messenger, then reports whether the message is a live
 * action outside the meeting lifecycle set.
 */
using System;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.PlainObject;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.PlainObject.Sqlite;
using WelriLix.mvc.Common.ProcessProcotol;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Common.Receive;

namespace WelriLix.proxys
{
    public static class XmppServerLive
    {
        /// <summary>
        /// Returns the stanza produced by SendLiveMessage, but every helper in this class discards
        /// it. GetVideoDecode packs the content string together with the VideoVo before encoding,
        /// so the notice text travels inside the Live body.
        /// </summary>
        public static agsXMPP.protocol.client.Message SendLiveMsg(string targetId, VideoVo video, string content)
        {
            var data = CopyDataHelper.GetVideoDecode(video, content);
            var body = ChatProcess2.EncodeMessage(ChatType.Live, data);

            // The three flags start as true, but every case that does not throw assigns isNoSend
            // and isSaveDb, and isNoShow is overwritten from isNoSend afterwards. The starting
            // values therefore never reach the send.
            bool isNoSend = true;
            bool isSaveDb = true;
            bool isNoShow = true;                               //是否通知观众版消息（不需要通知观众版的消息取消息中心的提醒）
            switch (video.ActionType)
            {
                // Lifecycle actions are the only group sent with isSaveDb true. They match the set
                // that IsLiveTemplateMessage treats as non-template, except for FindResult.
                case LiveActionType.Create:
                case LiveActionType.Edit:                       //会议信息变更
                case LiveActionType.Cancel:                     //会议取消
                case LiveActionType.Start:                  //会议开始
                case LiveActionType.Stop:                       //会议结束
                case LiveActionType.NeedFind:
                    isNoSend = true;
                    isSaveDb = true;
                    break;
                // In-room state changes keep isNoSend true but are not saved.
                case LiveActionType.UserEnter:                      //进入房间
                case LiveActionType.UserLeave:                       //退出房间
                case LiveActionType.PresenterChange:                             //主持人变更
                case LiveActionType.Pause:                      //暂停会议
                case LiveActionType.SpeakStart:                             //开始发言
                case LiveActionType.Continue:                              //继续会议
                case LiveActionType.UpdateStreams:
                    isNoSend = true;
                    isSaveDb = false;
                    break;
                // Invitation, request and reply actions are the only ones sent with isNoSend
                // false, and therefore also with isNoShow false.
                case LiveActionType.InvitePresenter:
                case LiveActionType.AcceptInvitePresenter:                              //接受成为主持人 邀请
                case LiveActionType.RefuseInvitePresenter:                              //拒绝邀请成为主持人
                case LiveActionType.HandAsk:                             //申请发言
                case LiveActionType.InviteSpeak:
                case LiveActionType.AcceptInviteSpeak:                              //接受发言邀请
                case LiveActionType.RefuseInviteSpeak:                              //拒绝发言邀请
                case LiveActionType.ReadySpeakEnd:                              //准备结束发言
                case LiveActionType.InviteSpeakCancel:
                case LiveActionType.SpeakClose:                              //主持人关闭对方的发言
                case LiveActionType.InvitePresenterCancel:                              //取消成为主持人邀请
                case LiveActionType.HandAskCancel:                              //取消申请发言
                case LiveActionType.SpeakFail:                              //发言时出现异常
                case LiveActionType.AgreeSpeak:                              //同意发言
                    isNoSend = false;
                    isSaveDb = false;
                    break;
                // Any action not listed throws, FindResult included. So FindResult cannot be sent
                // through this method, even though IsLiveTemplateMessage handles it on receipt.
                default:
                    throw new ArgumentOutOfRangeException();
            }
            // isNoShow always mirrors isNoSend. For example, a HandAsk goes out with isNoSend,
            // isNoShow and isSaveDb all false, while a Start goes out with all three true.
            isNoShow = isNoSend;
            // Depends on the XmppClient held by the XMPPServerProxy singleton; the three flags are
            // passed through unchanged.
            return XMPPServerProxy.Instance.XmppClient.SendLiveMessage(targetId, body, isNoSend, isSaveDb, isNoShow);
        }

        /// <summary>
        /// 发送取消会议消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="groupId">群ID</param>
        /// <param name="subject">会议主题</param>
        public static void SendCancelLiveMessage(string mettingId, string groupId, string subject)
        {
            // Cancel is sent to the whole group and carries the subject. It sets Status to Cancel
            // alongside the action.
            var video = new VideoVo
            {
                ActionType = LiveActionType.Cancel,
                MettingId = mettingId,
                Subject = subject,
                Status = MeetingStatus.Cancel
            };
            SendLiveMsg(groupId, video, "会议已取消");
        }

        /// <summary>
        /// 发送暂停会议消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenterId">主持人ID</param>
        /// <param name="groupId">群ID</param>
        public static void SendPauseLiveMessage(string mettingId, string presenterId, string groupId)
        {
            // Pause carries only the meeting and presenter ids. As an in-room action it goes to
            // the group but is not saved.
            var video = new VideoVo
            {
                ActionType = LiveActionType.Pause,
                MettingId = mettingId,
                Presenter = presenterId

            };
            SendLiveMsg(groupId, video, "主持人暂停会议");
        }

        /// <summary>
        /// 继续会议
        /// </summary>
        /// <param name="mettingId"></param>
        /// <param name="groupId"></param>
        /// <param name="streamId"></param>
        public static void SendContinueLiveMessage(string mettingId, string groupId, string streamId)
        {
            // Continue carries the stream to resume in NowStreamId and sets no presenter.
            var video = new VideoVo
            {
                ActionType = LiveActionType.Continue,
                MettingId = mettingId,
                NowStreamId = streamId
            };
            SendLiveMsg(groupId, video, "继续会议");
        }

        /// <summary>
        /// 发送会议结束消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenterId">主持人ID</param>
        /// <param name="groupId">群ID</param>
        /// <param name="subject">会议主题</param>
        /// <param name="stopTime">结束时间</param>
        public static void SendStopLiveMessage(string mettingId, string presenterId, string groupId, string subject, string stopTime)
        {
            // The stop time travels in MeetingStartTime. Status End is sent together with the
            // Stop action.
            var video = new VideoVo
            {
                ActionType = LiveActionType.Stop,
                MettingId = mettingId,
                Presenter = presenterId,
                Subject = subject,
                MeetingStartTime = stopTime,
                Status = MeetingStatus.End
            };
            SendLiveMsg(groupId, video, "会议已结束");
        }

        /// <summary>
        /// 发送会议开始消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenterId">主持人ID</param>
        /// <param name="groupId">群ID</param>
        /// <param name="startTime">开始时间</param>
        /// <param name="subject">会议主题</param>
        /// <param name="streamId">会议视频流ID</param>
        /// <param name="streams">留地址</param>
        public static void SendStartLiveMessage(string mettingId, string presenterId, string groupId, string startTime,
            string subject, string streamId, string streams)
        {
            // Start fills the most fields. The presenter doubles as the first Speaker, NowStreamId
            // and Streams describe the video source, and Status becomes Running.
            var video = new VideoVo
            {
                ActionType = LiveActionType.Start,
                MettingId = mettingId,
                Presenter = presenterId,
                MeetingStartTime = startTime,
                Subject = subject,
                NowStreamId = streamId,
                Streams = streams,
                Speaker = presenterId,
                Status = MeetingStatus.Running
            };
            SendLiveMsg(groupId, video, "会议已开始");
        }

        /// <summary>
        /// 发送接受发言邀请消息
        /// </summary>
        /// <param name="presenterId">主持人ID</param>
        /// <param name="mettingId">会议ID</param>
        public static void SendAcceptInviteSpeakMessage(string mettingId, string presenterId)
        {
            // Accept and refuse replies go only to the presenter and carry only the meeting id.
            // The text names the sender through GetUserName() called without an argument.
            var video = new VideoVo
            {
                ActionType = LiveActionType.AcceptInviteSpeak,
                MettingId = mettingId
            };
            SendLiveMsg(presenterId, video, string.Format("{0}接受了发言邀请", UserProxy.Instance.GetUserName()));
        }

        /// <summary>
        /// 发送拒绝发言邀请消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenterId">主持人ID</param>
        public static void SendRefuseInviteSpeakMessage(string mettingId, string presenterId)
        {
            var video = new VideoVo
            {
                ActionType = LiveActionType.RefuseInviteSpeak,
                MettingId = mettingId
            };
            SendLiveMsg(presenterId, video, string.Format("{0}放弃发言", UserProxy.Instance.GetUserName()));
        }

        /// <summary>
        /// 发送邀请发言消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="speaker">被邀请发言的观众</param>
        public static void SendInviteSpeakMessage(string mettingId, string speaker)
        {
            // The invitation goes straight to the invited audience member. The text names both
            // sides: the sender through GetUserName() and the invitee through
            // GetUserName(speaker).
            var video = new VideoVo
            {
                ActionType = LiveActionType.InviteSpeak,
                MettingId = mettingId
            };
            SendLiveMsg(speaker, video, string.Format("主持人{0}邀请{1}发言", UserProxy.Instance.GetUserName(),
                UserProxy.Instance.GetUserName(speaker)));
        }

        /// <summary>
        /// 发送取消邀请发言消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="speaker">被邀请发言的观众</param>
        public static void SendCancelInviteSpeakMessage(string mettingId, string speaker)
        {
            // Same shape as SendInviteSpeakMessage, but with the InviteSpeakCancel action.
            var video = new VideoVo
            {
                ActionType = LiveActionType.InviteSpeakCancel,
                MettingId = mettingId
            };
            SendLiveMsg(speaker, video, string.Format("主持人{0}取消邀请{1}发言",
                UserProxy.Instance.GetUserName(), UserProxy.Instance.GetUserName(speaker)));
        }

        /// <summary>
        /// 关闭对方的发言
        /// </summary>
        /// <param name="mettingId"></param>
        /// <param name="speaker"></param>
        public static void SendSpeakCloseMessage(string mettingId, string speaker)
        {
            // Unlike the invite messages, SpeakClose also sets Speaker, and the Speaker is the
            // same user the message is sent to.
            var video = new VideoVo
            {
                ActionType = LiveActionType.SpeakClose,
                MettingId = mettingId,
                Speaker = speaker,
            };
            SendLiveMsg(speaker, video, string.Format("主持人{0}关闭了观众{1}的发言", UserProxy.Instance.GetUserName(),
                UserProxy.Instance.GetUserName(speaker)));
        }

        /// <summary>
        /// 发送发言开始消息
        /// </summary>
        /// <param name="groupId">群ID</param>
        /// <param name="mettingId">会议ID</param>
        /// <param name="speaker">发言人</param>
        /// <param name="nowStreamId">会议视频流ID</param>
        public static void SendSpeakStartMessage(string groupId, string mettingId, string speaker, string nowStreamId)
        {
            // Speech start is announced to the whole group, carrying the speaker and the stream id
            // now in use. It is not saved.
            var video = new VideoVo
            {
                ActionType = LiveActionType.SpeakStart,
                MettingId = mettingId,
                Speaker = speaker,
                NowStreamId = nowStreamId
            };
            SendLiveMsg(groupId, video, string.Format("{0}开始发言", UserProxy.Instance.GetUserName(speaker)));
        }

        /// <summary>
        /// 发送同意发言消息
        /// </summary>
        /// <param name="mettingId"></param>
        /// <param name="speakerId"></param>
        public static void SendAgreeSpeakMessage(string mettingId, string speakerId)
        {
            // AgreeSpeak goes only to the speaker. Together with the other replies, it is one of
            // the actions sent with isNoSend false.
            var video = new VideoVo
            {
                ActionType = LiveActionType.AgreeSpeak,
                MettingId = mettingId
            };
            SendLiveMsg(speakerId, video,string.Format("主持人同意{0}发言",UserProxy.Instance.GetUserName(speakerId)));
        }

        /// <summary>
        /// 发送发言失败通知消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenterId">主持人ID</param>
        public static void SendSpeakFailMessage(string mettingId, string presenterId)
        {
            // The sender reports its own failure. Speaker is the current user's number, and the
            // same number is used to look up the name in the text sent to the presenter.
            string userNo = UserProxy.Instance.CurrentUserNo;
            var video = new VideoVo
            {
                ActionType = LiveActionType.SpeakFail,
                MettingId = mettingId,
                Speaker = userNo
            };
            SendLiveMsg(presenterId, video, string.Format("{0}的网络或设备异常，发言失败。", UserProxy.Instance.GetUserName(userNo)));
        }

        /// <summary>
        /// 发送申请发言消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenterId">主持人ID</param>
        public static void SendHandAskMessage(string mettingId, string presenterId)
        {
            // The request goes only to the presenter and carries nothing beyond the meeting id.
            var video = new VideoVo
            {
                ActionType = LiveActionType.HandAsk,
                MettingId = mettingId
            };
            SendLiveMsg(presenterId, video, string.Format("{0}申请发言", UserProxy.Instance.GetUserName()));
        }

        /// <summary>
        /// 发送取消申请发言消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenterId">主持人ID</param>
        public static void SendHandAskCancelMessage(string mettingId, string presenterId)
        {
            // Withdraws a HandAsk. It is sent the same way, to the presenter only.
            var video = new VideoVo
            {
                ActionType = LiveActionType.HandAskCancel,
                MettingId = mettingId
            };
            SendLiveMsg(presenterId, video, string.Format("{0}取消申请发言", UserProxy.Instance.GetUserName()));
        }

        /// <summary>
        /// 发送直播地址变更消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="groupId">群ID</param>
        /// <param name="streams">直播地址</param>
        public static void SendUpdateStreamsMessage(string mettingId, string groupId, string streams)
        {
            // This is the only helper that also sets GroupId inside the VideoVo. The recipient is
            // that same group id.
            var video = new VideoVo
            {
                ActionType = LiveActionType.UpdateStreams,
                MettingId = mettingId,
                GroupId = groupId,
                Streams = streams
            };
            // string.Format with no arguments returns the text unchanged.
            SendLiveMsg(groupId, video, string.Format("留地址变更"));
        }

        /// <summary>
        /// 发送准备结束发言消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenterId">主持人ID</param>
        public static void SendReadySpendEndMessage(string mettingId, string presenterId)
        {
            // Sent to the presenter only, with just the meeting id.
            var video = new VideoVo
            {
                ActionType = LiveActionType.ReadySpeakEnd,
                MettingId = mettingId
            };
            SendLiveMsg(presenterId, video, string.Format("{0}准备结束发言", UserProxy.Instance.GetUserName()));
        }

        /// <summary>
        /// 发送进入会议室的消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="groupId">群ID</param>
        /// <param name="enterTime">进入时间</param>
        public static void SendUserEnterMessage(string mettingId, string groupId, string enterTime)
        {
            // Only the enter message sets Client, to LiveClientType.PC, and only it carries
            // EnterTime.
            var video = new VideoVo
            {
                ActionType = LiveActionType.UserEnter,
                MettingId = mettingId,
                EnterTime = enterTime,
                Client = LiveClientType.PC
            };
            SendLiveMsg(groupId, video, string.Format("{0}进入会议室", UserProxy.Instance.CurrentUser.UserName));
        }

        /// <summary>
        /// 发送退出会议室的消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="groupId">群ID</param>
        public static void SendUserLeaveMessage(string mettingId, string groupId)
        {
            // Leave carries only the meeting id. The name in the text comes from
            // CurrentUser.UserName, as in the enter message.
            var video = new VideoVo
            {
                ActionType = LiveActionType.UserLeave,
                MettingId = mettingId
            };
            SendLiveMsg(groupId, video, string.Format("{0}退出会议室", UserProxy.Instance.CurrentUser.UserName));
        }

        /// <summary>
        /// 发送主持人变更消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="groupId">群ID</param>
        /// <param name="presenter">主持人编号</param>
        public static void SendPresenterChangeMessage(string mettingId, string groupId, string presenter)
        {
            var video = new VideoVo
            {
                ActionType = LiveActionType.PresenterChange,
                MettingId = mettingId,
                Presenter = presenter
            };
            // If no user matches the presenter number, the name stays empty, so the text ends
            // right after its fixed prefix instead of failing.
            string nowPresenter = string.Empty;
            User user = UserProxy.Instance.GetUserBy(presenter);
            if (user != null)
            {
                nowPresenter = user.UserName;
            }
            SendLiveMsg(groupId, video, string.Format("主持人变更为{0}", nowPresenter));
        }

        /// <summary>
        /// 发送拒绝主持人的邀请消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenter">主持人</param>
        public static void SendRefuseInvitePresenterMessage(string mettingId, string presenter)
        {
            // Replies to a presenter invitation are sent back to the presenter only.
            var video = new VideoVo
            {
                ActionType = LiveActionType.RefuseInvitePresenter,
                MettingId = mettingId
            };
            SendLiveMsg(presenter, video, string.Format("{0}放弃成为主持人的机会", UserProxy.Instance.CurrentUser.UserName));
        }

        /// <summary>
        /// 发送接受主持人的邀请消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="presenter">主持人</param>
        public static void SendAcceptInvitePresenterMessage(string mettingId, string presenter)
        {
            var video = new VideoVo
            {
                ActionType = LiveActionType.AcceptInvitePresenter,
                MettingId = mettingId
            };
            SendLiveMsg(presenter, video, string.Format("{0}接受了主持人邀请", UserProxy.Instance.CurrentUser.UserName));
        }

        /// <summary>
        /// 邀请主持人的消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="userNo">被邀请人</param>
        public static void SendInvitePresenterMessage(string mettingId, string userNo)
        {
            // The invitation to become presenter goes to the invited user and carries only the
            // meeting id.
            var video = new VideoVo
            {
                ActionType = LiveActionType.InvitePresenter,
                MettingId = mettingId
            };
            SendLiveMsg(userNo, video, string.Format("{0}邀请您成为新的会议主持人", UserProxy.Instance.CurrentUser.UserName));
        }

        /// <summary>
        /// 取消邀请主持人的消息
        /// </summary>
        /// <param name="mettingId">会议ID</param>
        /// <param name="userNo">被邀请人</param>
        public static void SendCancelInvitePresenterMessage(string mettingId, string userNo)
        {
            // Withdraws an InvitePresenter. It is also sent only to the invited user.
            var video = new VideoVo
            {
                ActionType = LiveActionType.InvitePresenterCancel,
                MettingId = mettingId
            };
            SendLiveMsg(userNo, video, string.Format("{0}取消邀请您成为新的会议主持人",
                UserProxy.Instance.CurrentUser.UserName));
        }


        /// <summary>
        /// Every model is first published on the LiveMessage token, even when data is not a live
        /// message and whatever the result. The method returns true only for live actions outside
        /// the lifecycle set. For example, HandAsk returns true, Start returns false, and a
        /// non-live message returns false.
        /// </summary>
        public static bool IsLiveTemplateMessage(IChatMessageModel model, ClientMessageData data)
        {
            SendLiveMessageToRoom(model);

            if (!ChatProcess2.IsLive(data))
            {
                return false;
            }

            // data.Video is read only after IsLive has passed.
            LiveActionType actionType = data.Video.ActionType;

            switch (actionType)
            {
                case LiveActionType.Create:
                case LiveActionType.Edit:
                case LiveActionType.Cancel:
                case LiveActionType.Start:
                case LiveActionType.Stop:
                case LiveActionType.NeedFind:
                case LiveActionType.FindResult:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// MvvmLight's Messenger delivers the model synchronously to receivers registered for
        /// IChatMessageModel with the LiveMessage token.
        /// </summary>
        private static void SendLiveMessageToRoom(IChatMessageModel model)
        {
            Messenger.Default.Send(model, MessengerTokenEnum.LiveMessage);
        }

        /// <summary>
        /// 发送视频会议人数修改消息   直播中透传 视频会议中分发
        /// </summary>
        /// <param name="count"></param>
        public static void UpdateLiveCount(int count)
        {
            // Sends the raw count with the UpdateLiveCount token. Any handling happens in the
            // registered receivers.
            Messenger.Default.Send(count, MessengerTokenEnum.UpdateLiveCount);
        }
    }
}
