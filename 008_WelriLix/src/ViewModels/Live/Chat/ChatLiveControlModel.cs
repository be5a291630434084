/*
 * Backs the chat card for a live meeting notice. Init copies the meeting subject and picks a
 * status text, an end flag and a time hint from the action type. It also keeps the video and the
 * group id, which OpenLiveCommand later sends to open the live main view. Init must run before the
 * command executes, because OpenLive reads _video.MettingId. The hint is written to the base
 * class's Hint property.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MessageParam;
using WelriLix.PlainObject.MvcModel.Message;
using WelriLix.Services;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Live.Chat
{
    public class ChatLiveControlModel : CommonModelBase
    {
        private string _subject;
        private string _statusStr;
        private bool _isShowStatusHint;
        private VideoVo _video;
        private string _groupId;
        /// <summary>
        /// Set to true here only by the Cancel and Stop branches of Init.
        /// </summary>
        private bool _isStatusEnd;

        public bool IsStatusEnd
        {
            get { return _isStatusEnd; }
            set { Set(() => IsStatusEnd, ref _isStatusEnd, value); }
        }

        public bool IsShowStatusHint
        {
            get { return _isShowStatusHint; }
            set { Set("IsShowStatusHint", ref _isShowStatusHint, value); }
        }

        public string StatusStr
        {
            get { return _statusStr; }
            set { Set("StatusStr", ref _statusStr, value); }
        }

        public string Subject
        {
            get { return _subject; }
            set { Set("Subject", ref _subject, value); }
        }

        public ICommand OpenLiveCommand { get; set; }

        protected override void Initialize()
        {
            base.Initialize();
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // OpenLiveCommand is assigned only here, so it stays null until the base class calls
            // RegisterEvent.
            OpenLiveCommand = new RelayCommand(OpenLive);
        }

        private void OpenLive()
        {
            // Waits 100 ms on a worker thread, then posts the OpenLiveMainView message back through the
            // synchronization context, so the command returns before the message is handled.
            Task.Factory.StartNew(delegate
            {
                Thread.Sleep(100);
                SyncContextPost(delegate
                {
                    // The ids are read when the posted delegate runs, so a later Init call before
                    // that moment changes what is sent.
                    Messenger.Default.Send(new LiveMessageParam() { MettingId = _video.MettingId, GroupId = _groupId }, MessengerTokenEnum.OpenLiveMainView);
                });
            });
        }

        public void Init(VideoVo video, string sendTime, string targetId)
        {
            _groupId = targetId;
            _video = video;
            // The hint is shown by default; only the Cancel branch hides it.
            IsShowStatusHint = true;
            Subject = video.Subject;
            
            string formatStr = null;
            // Create, edit and start-notice cards show the planned start time instead of the send
            // time. Start and Stop keep the send time. An action type with no case
            // changes neither the status nor the hint.
            switch (video.ActionType)
            {
                case LiveActionType.Create:
                    StatusStr = "新的直播会议";
                    sendTime = video.MeetingStartTime;
                    formatStr = "预计在{0}开始";
                    break;
                case LiveActionType.Edit:
                    StatusStr = "会议信息变更";
                    sendTime = video.MeetingStartTime;
                    formatStr = "预计在{0}开始";
                    break;
                // Cancel leaves formatStr null, so the Hint below is not written for cancelled
                // meetings.
                case LiveActionType.Cancel:
                    StatusStr = "会议已取消";
                    IsShowStatusHint = false;
                    IsStatusEnd = true;
                    break;
                case LiveActionType.Start:
                    StatusStr = "会议已开始";

                    formatStr = "会议已在{0}开始";
                    break;
                case LiveActionType.Stop:
                    StatusStr = "会议已结束";
                    formatStr = "会议已在{0}结束";
                    IsStatusEnd = true;
                    break;
                case LiveActionType.NoticeStart:
                    StatusStr = "会议即将开始";
                    sendTime = video.MeetingStartTime;
                    formatStr = "预计在{0}开始";
                    break;
            }
            // When formatStr is still null (Cancel or an action type with no case), Hint keeps
            // whatever value it already had.
            if (!string.IsNullOrEmpty(formatStr))
            {
                DateTime t = DateTime.Now;
                DateTime.TryParse(sendTime, out t);
                // The pattern writes the month and day without leading zeros, the hour in 24-hour
                // form and the minutes without padding, all with Chinese unit characters.
                Hint = string.Format(formatStr, t.ToString("M月d日H点m分"));
            }
        }
    }
}
