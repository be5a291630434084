/*
 * A meeting room entry in a bindable list; its selection is reported to an owner through the
 * SelectItem callback.
 */
using System;
using GalaSoft.MvvmLight;

namespace WelriLix.mvc.ViewModel
{
    public class MeetingRoomInfoItem : ViewModelBase
    {
        /// <summary>
        /// 会议室ID
        /// </summary>
        public string RoomId { get; set; }

        /// <summary>
        /// 会议室名称
        /// </summary>
        public string RoomName { get; set; }

        private bool _IsSelect = false;
        public bool IsSelect
        {
            get
            {
                return _IsSelect;
            }
            set
            {
                _IsSelect = value;
                // The callback runs on every assignment of true, even when the item is already
                // selected, and before the change notification; assigning false only notifies.
                if (_IsSelect)
                {
                    if (SelectItem != null)
                    {
                        SelectItem(this);
                    }
                }
                RaisePropertyChanged(() => IsSelect);
            }
        }

        public Action<MeetingRoomInfoItem> SelectItem;
    }
}
