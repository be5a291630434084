/*
 * Multi-value picker base: the chosen values live in SelectItems, and ShowItems mirrors at most
 * the first MaxShowCount of them for display. OpenSelectItem asks the subclass for a new set of
 * values and passes it to SetValues, which rebuilds both collections. Picking a spare item adds it
 * unless an item with an equal id is already selected. Each change made through these paths raises
 * ShowItemValueChanged.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using WelriLix.PlainObject.Common;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    /// <summary>
    /// 多个取值
    /// </summary>
    public abstract class MultiShowItemModel<T> : AbstractShowItemModel<T>
        where T : IGetName, IGetId
    {
        /// <summary>
        /// 最大显示数量(超过时界面上显示一个“...”表示)
        /// </summary>
        public int MaxShowCount { get; set; } = 200;
        /// <summary>
        /// The display subset of SelectItems; only Add fills it, and Clear and Remove empty it.
        /// </summary>
        public ObservableCollection<ItemModel> ShowItems { get; } = new ObservableCollection<ItemModel>();

        protected ObservableCollection<ItemModel> _selectItems = new ObservableCollection<ItemModel>();
        public ObservableCollection<ItemModel> SelectItems
        {
            get { return _selectItems; }
            set { Set(() => SelectItems, ref _selectItems, value); }
        }
        /// <summary>
        /// 打开选择界面
        /// </summary>
        protected override void OpenSelectItem()
        {
            var test = GetSelectValues();
            SetValues(test);
        }

        /// <summary>
        /// 打开选择界面获取值
        /// </summary>
        /// <returns></returns>
        protected abstract IEnumerable<T> GetSelectValues();

        /// <summary>
        /// 设置实际的值
        /// </summary>
        /// <param name="items"></param>
        public void SetValues(IEnumerable<T> items)
        {
            // A null sequence means the picker was cancelled, so the current selection stays and
            // no event fires. An empty sequence clears the selection and does fire the event.
            if (items == null)
                return;
            Clear();
            foreach (var item in items)
            {
                Add(CreateItem(item));
            }
            OnShowItemValueChanged();
        }
        /// <summary>
        /// 清除所有
        /// </summary>
        protected void Clear()
        {
            _selectItems.Clear();
            ShowItems.Clear();
        }
        /// <summary>
        /// 添加到集合列表
        /// </summary>
        /// <param name="item"></param>
        protected void Add(ItemModel item)
        {
            _selectItems.Add(item);
            // With the default cap of 200, setting 250 values puts all 250 in SelectItems but only
            // the first 200 in ShowItems.
            if (ShowItems.Count < MaxShowCount)
                ShowItems.Add(item);
        }
        /// <summary>
        /// 移除
        /// </summary>
        /// <param name="item"></param>
        protected void Remove(ItemModel item)
        {
            _selectItems.Remove(item);
            ShowItems.Remove(item);
        }

        /// <summary>
        /// 获取所有实际的值
        /// </summary>
        /// <returns></returns>
        public IEnumerable<T> GetValues()
        {
            // Select is deferred, so the result reflects SelectItems when it is enumerated, not
            // when GetValues was called.
            return GetItems().Select(GetItemTarget);
        }
        /// <summary>
        /// 获取所有自的模型
        /// </summary>
        /// <returns></returns>
        public IEnumerable<ItemModel> GetItems()
        {
            return _selectItems;
        }
        public override void SelectSpareItemModel(ItemModel item)
        {
            if (item == null)
                return;
            if (!_selectItems.ToList().Contains(item, IdEquality.Instance))
            {
                Add(item);
                OnShowItemValueChanged();

            }
        }

        public override void RemoveItemModel(ItemModel item)
        {
            if (item == null)
                return;
            // The event fires even when the item was not in the selection.
            Remove(item);
            OnShowItemValueChanged();
        }
    }
}
