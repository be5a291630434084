/*
 * Keeps the floating notices for meetings that start or end, newest first and at most one per
 * meeting id. Each MeetingFloatItemModel holds its owner and removes itself through Remove when it
 * is entered or closed. Remove raises ItemsEmptyed once the list becomes empty, which lets whoever
 * hosts the notices close.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.PlainObject.Meeting;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting
{
    /// <summary>
    /// 会议开始、结束的浮动提醒：每个会议一项，关闭最后一项时通知窗口关闭
    /// </summary>
    public class MeetingFloatViewModel : CommonModelBase
    {
        public ObservableCollection<MeetingFloatItemModel> Items { get; } = new ObservableCollection<MeetingFloatItemModel>();

        /// <summary>
        /// 提醒项全部关闭
        /// </summary>
        public event Action ItemsEmptyed;

        public void ShowMeetingFloatInfo(string meetingId, string subject, string content, MeetingStatus status, bool isStartMeeting)
        {
            // One notice per meeting: a newer notice of the same meeting replaces the older one.
            MeetingFloatItemModel old = Items.FirstOrDefault(m => m.MeetingId == meetingId);
            if (old != null)
            {
                Items.Remove(old);
            }
            // Inserting at index 0 keeps the newest notice on top, and a replaced notice also
            // moves to the top.
            Items.Insert(0, new MeetingFloatItemModel(this, meetingId, subject, content, status, isStartMeeting));
        }

        public void Remove(MeetingFloatItemModel item)
        {
            Items.Remove(item);
            // The emptiness check runs after every call, whether or not the item was found in the
            // list.
            if (!Items.Any())
            {
                ItemsEmptyed?.Invoke();
            }
        }
    }

    /// <summary>
    /// 一条会议提醒
    /// </summary>
    public class MeetingFloatItemModel
    {
        /// <summary>
        /// The back-reference is used only to remove this notice from its owner.
        /// </summary>
        private readonly MeetingFloatViewModel _owner;

        public string MeetingId { get; }

        public string Subject { get; }

        public string Content { get; }

        public MeetingStatus Status { get; }

        public bool IsStartMeeting { get; }

        public ICommand EnterCommand { get; }

        public ICommand CloseCommand { get; }

        public MeetingFloatItemModel(MeetingFloatViewModel owner, string meetingId, string subject, string content, MeetingStatus status, bool isStartMeeting)
        {
            _owner = owner;
            MeetingId = meetingId;
            Subject = subject;
            Content = content;
            Status = status;
            IsStartMeeting = isStartMeeting;
            EnterCommand = new RelayCommand(() =>
            {
                // The notice is removed before entering, so it disappears even if entering the
                // meeting fails.
                _owner.Remove(this);
                MeetingExtension.EnterMeeting(MeetingId, IsStartMeeting);
            });
            CloseCommand = new RelayCommand(() => _owner.Remove(this));
        }
    }
}
