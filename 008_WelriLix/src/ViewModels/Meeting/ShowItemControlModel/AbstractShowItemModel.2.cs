/*
 * Base for the meeting form's pickers. Values of type T are wrapped in ItemModel objects that keep
 * a reference back to this model, so an item's select and remove commands call
 * SelectSpareItemModel or RemoveItemModel here. Subclasses decide how a selection is stored and
 * when ShowItemValueChanged fires, and SelectItemCommand runs their OpenSelectItem. SpareItems
 * holds the candidate items offered for picking.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WelriLix.PlainObject.Common;
using WelriLix.UI;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Meeting.MeetingRoom;
using WelriLix.ViewModels.UserSelectNew;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    public delegate void ShowItemValueChangedHandel(object obj);

    /// <summary>
    /// 抽象的显示元素模型
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public abstract class AbstractShowItemModel<T> : CommonModelBase,IShowItemOperate
        where T : IGetName, IGetId
    {
        private ObservableCollection<ItemModel> _spareItems= new ObservableCollection<ItemModel>();
        public ObservableCollection<ItemModel> SpareItems
        {
            get { return _spareItems; }
            set { Set(() => SpareItems, ref _spareItems, value); }
        }

        public ICommand SelectItemCommand { get; set; }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SelectItemCommand = new RelayCommand(OpenSelectItem);
        }


        /// <summary>
        /// Replaces the spare list inside SyncContextSend; a null sequence leaves it empty.
        /// </summary>
        public void SetSpareItems(IEnumerable<T> items)
        {
            SyncContextSend(() =>
            {
                _spareItems.Clear();
                if (items == null)
                    return;
                foreach (var item in items)
                {
                    _spareItems.Add(CreateItem(item));
                }
            });
        }

        /// <summary>
        /// The display name comes from t.GetName(), so t must not be null.
        /// </summary>
        protected ItemModel CreateItem(T t, bool isValid = true)
        {
            return new ItemModel(t, t.GetName(),isValid,this);
        }


        /// <summary>
        /// Casts the item's Data back to T, so the item must have been created from a T, as
        /// CreateItem does; other data throws on the cast.
        /// </summary>
        public T GetItemTarget(ItemModel model)
        {
            return (T)model?.Data;
        }
        protected abstract void OpenSelectItem();

        /// <summary>
        /// 从下拉列表中选择数据
        /// </summary>
        public abstract void SelectSpareItemModel(ItemModel item);

        /// <summary>
        /// 从显示中移除
        /// </summary>
        /// <param name="item"></param>
        public abstract void RemoveItemModel(ItemModel item);

        public event ShowItemValueChangedHandel ShowItemValueChanged;

        /// <summary>
        /// Subclasses call this after their selection changes, and handlers receive this model as
        /// the argument.
        /// </summary>
        protected void OnShowItemValueChanged()
        {
            ShowItemValueChanged?.Invoke(this);
        }
    }
}
