/*
 * Multi-select of meeting rooms. The picker is limited to the scheduled time range and the spare
 * custom rooms. Picking a spare room while a custom room is selected replaces the whole selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.ViewModels.Meeting.MeetingRoom;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    public class MeetingRoomMultiShowItemModel:MultiShowItemModel<MeetingRoomModel>
    {
        IGetMeetingScheduleTime _getTime;
        IGetSpareCustomRoom _getSpare;

        public MeetingRoomMultiShowItemModel(IGetMeetingScheduleTime getTime,IGetSpareCustomRoom getSpare)
        {
            _getTime = getTime;
            _getSpare = getSpare;
        }

        protected override IEnumerable<MeetingRoomModel> GetSelectValues()
        {
            // The current selection is passed in so the picker starts from it; a cancelled picker
            // (Key false) returns null, which SetValues ignores.
            var result = MeetingExtension.OpenSelectMeetingRoom(_getTime.StartTime, _getTime.GetEndTime(),_getSpare.GetSpareCustomRooms(), GetValues());
            if (!result.Key)
            {
                return null;
            }
            return result.Value;
        }

        public override void SelectSpareItemModel(ItemModel item)
        {
            if (item == null)
            {
                return;
            }
            var values = _selectItems.ToList();
            // Example: with [custom X] selected, picking A goes through Clear then Add; with [A,
            // B] selected, picking A again changes nothing and raises no event.
            if (values.Any(m => GetItemTarget(m).IsCustom))
            {
                Clear();
                Add(item);
                OnShowItemValueChanged();
            }
            else if (!values.Contains(item, PlainObject.Common.IdEquality.Instance))
            {
                Add(item);
                OnShowItemValueChanged();
            }
        }
    }
}
