/*
 * Wraps one picked entity for display. It keeps the entity as Data, along with a display name, a
 * validity flag and a list of conflicts. Its commands hand the item back to the IShowItemOperate
 * that created it, which decides what selecting or removing means. GetId forwards to the wrapped
 * entity, so the item reports the same id as its data.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Meeting;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.ShowItemControlModel
{
    public class ItemModel : CommonModelBase, IGetId
    {
        public ObservableCollection<ConflictInfo> ConflictItems
        {
            get { return _conflictItems; }
            set { Set(() => ConflictItems, ref _conflictItems, value); }
        }
        private ObservableCollection<ConflictInfo> _conflictItems = new ObservableCollection<ConflictInfo>();

        /// <summary>
        /// 获取具体数据
        /// </summary>
        public IGetId Data { get; private set; }
        /// <summary>
        /// 是否有效
        /// </summary>
        public bool IsValid
        {
            get { return _isValid; }
            set { Set(() => IsValid, ref _isValid, value); }
        }
        private bool _isValid = true;
        /// <summary>
        /// 名字
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { Set(() => Name, ref _name, value); }
        }
        private string _name;
        public ICommand SelectCommand { get; set; }
        public ICommand RemoveCommand { get; set; }

        /// <summary>
        /// The owner that receives Select and Remove; set in the constructor and dereferenced by
        /// both commands.
        /// </summary>
        IShowItemOperate _operate;


        protected override void Initialize()
        {
            base.Initialize();
        }
        public ItemModel(IGetId data, string name, bool isValid, IShowItemOperate opreate)
        {
            // Name is copied here and not refreshed from Data later.
            Data = data;
            Name = name;
            _operate = opreate;
            IsValid = isValid;
        }
        /// <summary>
        /// 注册事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SelectCommand = new RelayCommand(Select);
            RemoveCommand = new RelayCommand(Remove);
        }

        private void Remove()
        {
            // The owner decides the effect: a single-select model clears only if this is its
            // current item, while a multi-select model removes it from its list.
            _operate.RemoveItemModel(this);
        }

        private void Select()
        {
            _operate.SelectSpareItemModel(this);
        }
        /// <summary>
        /// 设置状态
        /// </summary>
        public void SetStatus(bool isValid, IEnumerable<ConflictInfo> infos = null)
        {
            // Runs on the synchronization context; the conflict list is always cleared first, so
            // passing null or omitting infos resets it to empty.
            SyncContextSend(() =>
            {
                IsValid = isValid;
                _conflictItems.Clear();
                if (infos == null)
                {
                    return;
                }
                foreach (var item in infos)
                {
                    _conflictItems.Add(item);
                }
            });
        }

        public string GetId()
        {
            return Data.GetId();
        }
    }
}
