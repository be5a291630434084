/*
 * Room-picking dialog built on MultiShowItemModel<MeetingRoomInfoBase>. The constructor seeds the
 * selection with the rooms already chosen, records which of them are custom places in _customIds,
 * and loads the non-conflicting rooms for the time span in the background as spare items. Confirm
 * sets _isConfirm before closing. The caller then checks GetIsConfirm and reads GetRoomModels,
 * which rebuilds each MeetingRoomModel with IsCustom taken from _customIds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.Services;
using WelriLix.ViewModels.Meeting.MeetingRoom;
using WelriLix.ViewModels.Meeting.ShowItemControlModel;

namespace WelriLix.ViewModels.Meeting
{
    /// <summary>
    /// 查找会议室：在会议时间段内选会议室（可选的自定义会议地点作为备选项），确定后返回所选
    /// </summary>
    public class SelectMeetingRoomViewModel : MultiShowItemModel<MeetingRoomInfoBase>
    {
        public DateTime StartTime { get; }

        public DateTime EndTime { get; }

        public ICommand ConfirmCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// 关闭窗口
        /// </summary>
        public Action CloseAction { get; set; }

        private bool _isConfirm;

        /// <summary>
        /// Ids of custom places as opposed to booked rooms, filled from the current custom rooms
        /// and from SetSpareItems.
        /// </summary>
        private readonly HashSet<string> _customIds = new HashSet<string>();

        public SelectMeetingRoomViewModel(DateTime startTime, DateTime endTime, IEnumerable<MeetingRoomModel> curRooms)
        {
            StartTime = startTime;
            EndTime = endTime;
            if (curRooms != null)
            {
                foreach (var room in curRooms.Where(m => m.IsCustom))
                {
                    _customIds.Add(room.GetId());
                }
                SetValues(curRooms.Select(m => m.Info));
            }
            // 这段时间内空闲的会议室作为备选项
            Task.Factory.StartNew(() =>
            {
                var result = SimpleIoc.Default.GetInstance<MeetingService>().GetMeetingRooms(startTime, endTime);
                // A null response or list gives no spare rooms; only rooms with HasConflict equal
                // to 1 are dropped, and every other value is kept.
                var rooms = (result?.Result ?? new List<SelectMeetingRoomInfo>()).Where(m => m.HasConflict != 1).ToList();
                // Rooms are appended to SpareItems through the synchronization context, without
                // clearing what is already there.
                SyncContextSend(() => rooms.ForEach(m => SpareItems.Add(CreateItem(m))));
            }).ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    LogHelper.WriteLog("获取会议室异常", task.Exception);
                }
            });
        }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            ConfirmCommand = new RelayCommand(() =>
            {
                _isConfirm = true;
                CloseAction?.Invoke();
            });
            // Cancel closes without setting _isConfirm, so GetIsConfirm stays false.
            CancelCommand = new RelayCommand(() => CloseAction?.Invoke());
        }

        /// <summary>
        /// 备选项是自定义会议地点
        /// </summary>
        public new void SetSpareItems(IEnumerable<MeetingRoomInfoBase> items)
        {
            if (items != null)
            {
                foreach (var item in items)
                {
                    _customIds.Add(item.GetId());
                }
            }
            base.SetSpareItems(items);
        }

        protected override IEnumerable<MeetingRoomInfoBase> GetSelectValues()
        {
            return null;
        }

        public bool GetIsConfirm()
        {
            return _isConfirm;
        }

        public IEnumerable<MeetingRoomModel> GetRoomModels()
        {
            // IsCustom is true when the id was recorded, for example a custom place passed in with
            // curRooms or through SetSpareItems. ToList returns a snapshot of the selection.
            return GetValues().Select(m => new MeetingRoomModel(m, _customIds.Contains(m.GetId()))).ToList();
        }
    }
}
