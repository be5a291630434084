/*
 * Tracks a custom room name: picking a spare room item copies its name into CustomName, while
 * opening a picker and removing an item do nothing.
 */
using WelriLix.PlainObject.Meeting;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    public class CustomRoomShowItemModel : AbstractShowItemModel<MeetingRoomInfoBase>
    {
        public string CustomName
        {
            get { return _customName; }
            set { Set(() => CustomName, ref _customName, value); }
        }
        private string _customName;


        /// <summary>
        /// 打开选择项
        /// </summary>
        protected override void OpenSelectItem()
        {
        }

        /// <summary>
        /// 选择谁呢也返回选择项
        /// </summary>
        /// <returns></returns>
        public override void SelectSpareItemModel(ItemModel item)
        {
            // A null item leaves CustomName unchanged; this class never raises
            // ShowItemValueChanged.
            if (item == null)
            {
                return;
            }
            CustomName = item.Name;
        }

        public override void RemoveItemModel(ItemModel item)
        {
        }
    }
}
