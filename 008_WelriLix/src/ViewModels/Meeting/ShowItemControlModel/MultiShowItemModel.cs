/*
 * Multi-select variant of the show-item base. SelectItems holds the chosen items, and
 * OpenSelectItem replaces them with whatever the subclass's picker returns. A spare item is
 * appended only when no selected item has the same id. SetValues, SelectSpareItemModel and
 * RemoveItemModel raise ShowItemValueChanged after they change the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WelriLix.PlainObject.Common;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    public abstract class MultiShowItemModel<T> : AbstractShowItemModel<T>
         where T : IGetName, IGetId
    {
        protected ObservableCollection<ItemModel> _selectItems = new ObservableCollection<ItemModel>();
        public ObservableCollection<ItemModel> SelectItems
        {
            get { return _selectItems; }
            set { Set(() => SelectItems, ref _selectItems, value); }
        }
         
        protected override void OpenSelectItem()
        {
            var values = GetSelectValues();
            SetValues(values);
        }

        public void SetValues(IEnumerable<T> items)
        {
            // Null means the picker was cancelled and keeps the selection; an empty sequence
            // clears it and still raises the event.
            if (items == null)
            {
                return;
            }
            _selectItems.Clear();
            foreach (var item in items)
            {
                _selectItems.Add(CreateItem(item, true));
            }
            OnShowItemValueChanged();
        }

        /// <summary>
        /// 获取值
        /// </summary>
        public IEnumerable<T> GetValues()
        {
            // Deferred LINQ query over the live collection, so enumerating it later reflects the
            // selection at that time.
            return GetItems().Select(GetItemTarget);
        }

        public IEnumerable<ItemModel> GetItems()
        {
            return _selectItems;
        }

        protected abstract IEnumerable<T> GetSelectValues();

        public override void SelectSpareItemModel(ItemModel item)
        {
            if (item == null)
            {
                return;
            }
            if (!_selectItems.ToList().Contains(item, IdEquality.Instance))
            {
                _selectItems.Add(item);
                OnShowItemValueChanged();
            }
        }

        public override void RemoveItemModel(ItemModel item)
        {
            if (item == null)
            {
                return;
            }
            // The event is raised even when the item was not in the list.
            _selectItems.Remove(item);
            OnShowItemValueChanged();
        }
    }
}
