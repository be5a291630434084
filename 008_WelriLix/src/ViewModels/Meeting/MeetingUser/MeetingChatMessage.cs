/*
 * Runs the chat pane of a meeting. Outgoing messages are drawn into the shared message box on its
 * dispatcher thread, then encoded as a meeting group message and sent over XMPP from a background
 * task. Incoming and system messages are decoded into the same box. InitTarget and InitXmpp must
 * supply the target, meeting id and client before sending, because the send path reads those
 * fields. The raw XML of sent and received messages is also passed to ShowChatMessageAction.
 */
using CenterMeetingLibrary;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WelriLix.Common;
using WelriLix.mvc.Common.ProcessProcotol;
using WelriLix.PlainObject;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.proxys;
using WelriLix.ViewModels.Meeting;
using System.Threading.Tasks;
using System.Threading;
using xmppExt = CenterMeetingLibrary.XmppExtensions;

namespace WelriLix.ViewModels.Meeting.MeetingUser
{
    /// <summary>
    /// 会议消息解析器
    /// </summary>
    public class MeetingChatMessage : ChatMessageBase
    {
        /// <summary>
        /// Set by InitXmpp and used as the client for every outgoing message.
        /// </summary>
        XmppClient _xmppClient;
        /// <summary>
        /// Set by InitTarget and passed as the meeting id for each image upload.
        /// </summary>
        string _meetingId;
        /// <summary>
        /// Gets the raw XML of each message. On send it is called from the background task; on
        /// receive it is called from the caller's thread before the UI dispatch.
        /// </summary>
        public Action<string> ShowChatMessageAction { get; set; }

        public MeetingChatMessage()
        {

        }

        private void ShowChatMessage(string message)
        {
            ShowChatMessageAction?.Invoke(message);
        }

        public void InitTarget(string targetId, string meetingId)
        {
            _targetId = targetId;
            _meetingId = meetingId;
        }

        public void InitXmpp(XmppClient xmppClient)
        {
            _xmppClient = xmppClient;
        }

        public void RefreshLoad()
        {
            bool isbotton = GetIsBotton();
            SetIsBotton(isbotton);
        }
        /// <summary>
        /// In meeting chat the other side is never treated as offline.
        /// </summary>
        protected override bool GetUserIsOffLine()
        {
            return false;
        }
        public override void WriteMessage(string sysmsg, ResponseStatus status)
        {
            // Dispatcher.Invoke runs the decode synchronously on the message box's thread. Any
            // decode error is logged and swallowed, so the caller is not interrupted.
            _viewMessgeBox.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    ChatProcess2.DecodeSystemMessage(sysmsg, _viewMessgeBox, status);
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("", ex);
                }
            }));
        }
        public override void SendMessage(params MessageParserData[] datas)
        {
            SendMessage(false, datas);
        }
        /// <summary>
        /// 发送消息 private
        /// </summary>
        public void SendMessage(bool isFail, params MessageParserData[] data)
        {
            _viewMessgeBox.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    var datas = data.ToList();
                    // One timestamp feeds both the displayed time and, in another format, the
                    // server time set after sending, so the two match.
                    var now = DateTime.Now;
                    // Drawing happens first, on the UI thread, and returns the decoder that later
                    // shows the pending, completed or failed state.
                    RichTextboxDecoder decoder = ChatProcess2.Decode(datas, _viewMessgeBox, AppInitProxy.Instance.GetCurrentFontStyle(), now.ToString(DateTimeUtil.DateFormatAll), UserProxy.Instance.CurrentUserNo, ChatMesType.SendMeg, UserProxy.Instance.CurrentUser.UserName, _targetId, true, FileReceiveKey, true, _isGroupChat, false);
                    SetIsBotton(true);//自己发消息，给拉到底部
                    if (isFail) return;//重新发送时，消息已添加，不需要往下执行

                    // Marks the drawn message as pending until the background send calls
                    // SetSendCompleted(true) or SetSendError.
                    decoder.SetSendCompleted(false);
                    // Sending runs off the UI thread because image uploads block on per-image
                    // sleeps and on WaitAll.
                    Task.Factory.StartNew(() =>
                    {
                        try
                        {
                            datas = CopyDataHelper.CorrectSendData(datas).ToList();
                            SendMessage(decoder, datas, now.ToString(DateTimeUtil.DateFormat2));
                        }
                        catch (Exception taskEx)
                        {
                            // Any exception, including an AggregateException from a failed upload,
                            // puts the message into an error state instead of leaving it pending.
                            decoder.SetSendError();
                            LogHelper.WriteLog(GetType(), string.Format("发送消息出错：targetid：{0} ex:{1}", _targetId, taskEx));
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog(GetType(), string.Format("发送消息出错：targetid：{0} ex:{1}", _targetId, ex));
                }
            }));
        }
        /// <summary>
        /// 真正发送消息private
        /// </summary>
        private void SendMessage(RichTextboxDecoder decoder, IEnumerable<MessageParserData> parserDatas, string sendTime)
        {
            // For delayed sends the images must upload before the text goes out. A false result
            // stops the send, and no XML is produced or sent.
            if (decoder.IsDelaySend && !UploadImages(decoder.Imagevos))
            {
                decoder.SetSendError();
                return;
            }
            var type = ChatType.MeetingGroupMessage;
            // type is passed by ref, so the encoder may replace the meeting group type it starts
            // with.
            var xmlSend = ChatProcess2.EncodeMessage(ref type, parserDatas);
            xmppExt.SendMessage(_xmppClient, xmlSend);
            decoder.SetServerTime(sendTime, _targetId);
            decoder.SetSendCompleted(true);

            ShowChatMessage(xmlSend);
        }

        public void ShowHintMessage(string message)
        {
            _viewMessgeBox.Dispatcher.Invoke(new Action(() =>
            {
                bool isbotton = GetIsBotton();
                ChatProcess2.DecodeSystemMessage(message, _viewMessgeBox, null);
                if(isbotton)
                {
                    SetIsBotton(true);
                }
            }));
        }

        public void ReceiveMessage(string message, string sendNo)
        {
            ShowChatMessage(message);
            _viewMessgeBox.Dispatcher.Invoke(new Action(() =>
            {
                // Read before the new text is inserted. A reader who has scrolled up is left in
                // place, and one already at the bottom stays there.
                bool isbotton = GetIsBotton();
                ChatProcess2.Decode(message, _viewMessgeBox, DateTime.Now.ToString(DateTimeUtil.DateFormatAll), sendNo, ChatMesType.ReceiveMeg, null, _targetId, false, FileReceiveKey, _isGroupChat, false);
                if (isbotton)
                {
                    SetIsBotton(true);
                }
            }));
        }

        /// <summary>
        /// 同步上传图片到云服务器
        /// </summary>
        /// <param name="images"></param>
        /// <returns></returns>
        private bool UploadImages(IEnumerable<Imagevo> images)
        {
            // Having nothing to upload counts as success.
            if (images == null || !images.Any()) return true;

            var tasks = new List<Task<bool>>();
            var helper = MeetingExtension.CenterHelper;
            foreach (var image in images)
            {
                tasks.Add(helper.UploadFile(image.SendImageLocation, _meetingId, url =>
                 {
                     image.DownloadUrl = url;
                 }));
                // Staggers upload starts by 50 ms each. With 4 images, the calling background
                // thread sleeps 200 ms before it starts waiting.
                Thread.Sleep(50);
            }

            var tasksArry = tasks.ToArray();
            // Blocks until every upload ends. A faulted task makes WaitAll throw, and the
            // exception reaches the catch in the send task.
            Task.WaitAll(tasksArry);
            // True only if every upload reported success. For example, three uploads returning
            // true, false, true give false.
            return tasks.All(task => task.Result);
        }
    }
}
