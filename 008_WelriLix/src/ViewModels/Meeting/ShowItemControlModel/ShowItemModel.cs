/*
 * Single-select variant: ItemModel holds the one chosen item. The picker and SetValue both wrap
 * the entity and route it through SelectSpareItemModel, which replaces the current item and raises
 * ShowItemValueChanged.
 */
using GalaSoft.MvvmLight.Command;
using System;
using WelriLix.PlainObject.Common;


namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    public abstract class ShowItemModel<T> : AbstractShowItemModel<T>
         where T : IGetName, IGetId
    {
        public ItemModel ItemModel
        {
            get { return _itemModel; }
            set { Set(() => ItemModel, ref _itemModel, value); }
        }
        private ItemModel _itemModel;

        protected override void OpenSelectItem()
        {
            var value = GetSelectValue();
            // A null value means the picker was cancelled, so the current item stays.
            if (value == null)
            {
                return;
            }
            var model = CreateItem(value, true);
            SelectSpareItemModel(model);
           
        }

        public T GetValue()
        {
            if (ItemModel == null)
            {
                // No selection yields default(T), which is null for reference types.
                return default(T);
            }
            return GetItemTarget(ItemModel);
        }

        public void SetValue(T t)
        {
            var model = CreateItem(t, true);
            SelectSpareItemModel(model);
        }

        public ItemModel GetItem()
        {
            return ItemModel;
        }

        protected abstract T GetSelectValue();

        public override void SelectSpareItemModel(ItemModel item)
        {
            ItemModel = item;
            OnShowItemValueChanged();
        }
        public override void RemoveItemModel(ItemModel item)
        {
            if (item == null || ItemModel == null)
            {
                return;
            }
            // Only the current item is cleared; SelectSpareItemModel(null) empties the selection
            // and still raises the event.
            if (ItemModel.Equals(item))
            {
                SelectSpareItemModel(null);
            }
        }
    }
}
