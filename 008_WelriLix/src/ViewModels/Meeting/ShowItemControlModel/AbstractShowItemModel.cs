/*
 * Base for view models that show picked entities, such as users or meeting rooms, as ItemModel
 * entries. It owns a list of spare items to choose from, wraps each entity in an ItemModel that
 * points back to this model, and unwraps it again with GetItemTarget. Subclasses decide what
 * selecting, removing and opening the picker do. They call OnShowItemValueChanged to raise
 * ShowItemValueChanged after their selection changes. SelectItemCommand runs the subclass's
 * OpenSelectItem.
 */
using GalaSoft.MvvmLight.Command;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.proxys.vos;
using WelriLix.ViewModels.Common;
using WelriLix.ViewModels.Meeting.MeetingRoom;
using WelriLix.ViewModels.UserSelectNew;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    /// <summary>
    /// Receives the model whose selection changed, so one handler can serve several models.
    /// </summary>
    public delegate void ShowItemValueChangedHandel(IShowItemOperate operate);

    public abstract class AbstractShowItemModel<T> : CommonModelBase, IShowItemOperate
         where T : IGetName, IGetId
    {
        public event ShowItemValueChangedHandel ShowItemValueChanged;
        public ObservableCollection<ItemModel> SpareItems
        {
            get { return _spareItems; }
            set { Set(() => SpareItems, ref _spareItems, value); }
        }
        private ObservableCollection<ItemModel> _spareItems = new ObservableCollection<ItemModel>();
        public ICommand SelectItemCommand { get; set; }




        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SelectItemCommand = new RelayCommand(OpenSelectItem);
        }
        /// <summary>
        /// 创建项
        /// </summary>
        public void SetSpareItems(IEnumerable<T> items)
        {
            // Clearing and refilling happen inside one SyncContextSend so the bound list only
            // changes on the synchronization context; a null sequence leaves the list empty.
            SyncContextSend(() =>
            {
                _spareItems.Clear();
                if (items == null)
                {
                    return;
                }
                foreach (var item in items)
                {
                    _spareItems.Add(CreateItem(item, true));
                }
            });
        }
        /// <summary>
        /// 创建项
        /// </summary>
        protected ItemModel CreateItem(T t, bool isValid = true)
        {
            // The name is read once here; the ItemModel does not follow later changes to the
            // entity's name.
            return new ItemModel(t, t.GetName(), isValid, this);
        }


        /// <summary>
        /// 获取项
        /// </summary>
        public T GetItemTarget(ItemModel model)
        {
            // Casts Data back to T; a null model gives null.
            return (T)model?.Data;
        }

        protected void OnShowItemValueChanged()
        {
            ShowItemValueChanged?.Invoke(this);
        }
        /// <summary>
        /// 打开选择项
        /// </summary>
        protected abstract void OpenSelectItem();
        /// <summary>
        /// 选择并且返回选择项
        /// </summary>
        /// <returns></returns>
        public abstract void SelectSpareItemModel(ItemModel item);
        /// <summary>
        /// 移除项
        /// </summary>
        public abstract void RemoveItemModel(ItemModel item);
    }
}
