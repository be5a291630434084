/*
 * Single-name picker for a custom meeting room. Choosing a spare item copies its Name into
 * CustomName, while opening a picker and removing an item do nothing, and no ShowItemValueChanged
 * event is raised.
 */
using GalaSoft.MvvmLight.Ioc;
using WelriLix.PlainObject.Meeting;
using WelriLix.Services;
using WelriLix.ViewModels.Meeting.CustomRoom;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    /// <summary>
    /// 自定义会议室
    /// </summary>
    public class CustomRoomShowItemModel : AbstractShowItemModel<MeetingRoomInfoBase>
    {
        private string _customName;

        public string CustomName
        {
            get { return _customName; }
            set { Set(() => CustomName, ref _customName, value); }
        }


        protected override void OpenSelectItem()
        {
        }

        public override void SelectSpareItemModel(ItemModel item)
        {
            if (item == null)
                return;
            CustomName = item.Name;
        }

        public override void RemoveItemModel(ItemModel item)
        {
        }
    }
}
