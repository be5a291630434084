/*
 * Single-value picker base in which the current choice is ItemModel. Both the picker in
 * OpenSelectItem and SetValue go through SelectSpareItemModel, which replaces the choice and
 * raises ShowItemValueChanged. Passing null to SelectSpareItemModel clears the choice, and that is
 * how RemoveItemModel empties it.
 */
using WelriLix.PlainObject.Common;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    /// <summary>
    /// 只取一个值
    /// </summary>
    public abstract class ShowItemModel<T> : AbstractShowItemModel<T>
        where T : IGetName, IGetId
    {
        private ItemModel _itemModel;
        /// <summary>
        /// 当前显示的元素
        /// </summary>
        public ItemModel ItemModel
        {
            get { return _itemModel; }
            set { Set(() => ItemModel, ref _itemModel, value); }
        }

        /// <summary>
        /// 打开选择界面
        /// </summary>
        protected override void OpenSelectItem()
        {
            T t = GetSelectValue();
            // A null result means the picker was cancelled, and the current value stays.
            if (t == null)
                return;
            var item = CreateItem(t);
            SelectSpareItemModel(item);
        }

        protected abstract T GetSelectValue();

        /// <summary>
        /// 获取当前的值
        /// </summary>
        /// <returns></returns>
        public T GetValue()
        {
            if (ItemModel == null)
                return default(T);
            return GetItemTarget(ItemModel);
        }
        /// <summary>
        /// 设置当前的值
        /// </summary>
        public void SetValue(T t)
        {
            // t must not be null because CreateItem reads its name; use RemoveItemModel to clear
            // the value instead.
            var item = CreateItem(t);
            SelectSpareItemModel(item);
        }

        /// <summary>
        /// 获取元素模型
        /// </summary>
        /// <returns></returns>
        public ItemModel GetItem()
        {
            return ItemModel;
        }
        public override void SelectSpareItemModel(ItemModel item)
        {
            ItemModel = item;
            OnShowItemValueChanged();
        }

        public override void RemoveItemModel(ItemModel item)
        {
            if (item == null || ItemModel == null)
                return;
            // Only the current item can be removed; any other item is ignored and no event is
            // raised.
            if (ItemModel.Equals(item))
                SelectSpareItemModel(null);
        }
    }
}
