/*
 * Meeting room multi-picker in which a custom room cannot be combined with other rooms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.ViewModels.UserSelectNew;
using WelriLix.ViewModels.Meeting.MeetingRoom;
using WelriLix.Services;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Department;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    /// <summary>
    /// 会议室和自定义会议室的显示元素模型
    /// </summary>
    public class MeetingRoomMultiShowItemModel : MultiShowItemModel<MeetingRoomModel>
    {
        /// <summary>
        /// Supplies the meeting's start and end time, which are passed to the room picker.
        /// </summary>
        private IGetMeetingScheduleTime _getTime;
        private IGetSpareCustomRoom _getSpare;
        public MeetingRoomMultiShowItemModel(IGetMeetingScheduleTime getTime, IGetSpareCustomRoom getSpare)
        {
            _getTime = getTime;
            _getSpare = getSpare;
        }

        /// <summary>
        /// Opens the room picker for the meeting's time span, offering the spare custom rooms and
        /// preselecting the current values. A cancelled picker (Key false) returns null, so
        /// SetValues keeps the current selection.
        /// </summary>
        protected override IEnumerable<MeetingRoomModel> GetSelectValues()
        {
            var result = MeetingExtension.OpenSelectMeetingRoom(_getTime.StartTime, _getTime.GetEndTime(), _getSpare.GetSpareCustomRooms(), GetValues());
            if (!result.Key)
                return null;
            return result.Value;
        }

        public override void SelectSpareItemModel(ItemModel item)
        {
            if (item == null)
                return;
            var items = _selectItems.ToList();
            // If any selected room is custom, the new item replaces the whole selection: a custom
            // room X plus room A gives just A. Otherwise the item is added unless one with an
            // equal id is already selected, and in that case no event fires.
            if (items.Any(m => GetItemTarget(m).IsCustom))
            {
                Clear();
                Add(item);
                OnShowItemValueChanged();
                return;
            }
            if (!items.Contains(item, IdEquality.Default))
            {
                Add(item);
                OnShowItemValueChanged();
            }
        }
        
       
    }
}
