/*
 * Wraps one picked value for display: Data holds the value, Name its label, and IsValid and
 * ConflictItems its validation state. The select and remove commands pass this item to the owning
 * IShowItemOperate, which decides what selecting or removing means. GetId forwards to Data so
 * items can be compared by id.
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
        private bool _isValid = true;
        private string _name;

        private ObservableCollection<ConflictInfo> _conflictItems = new ObservableCollection<ConflictInfo>();

        /// <summary>
        /// 冲突加载
        /// </summary>
        public ObservableCollection<ConflictInfo> ConflictItems
        {
            get { return _conflictItems; }
            set { Set(() => ConflictItems, ref _conflictItems, value); }
        }

        /// <summary>
        /// The owner that receives this item's select and remove requests; it is set once in the
        /// constructor.
        /// </summary>
        private IShowItemOperate _operate;

        public IGetId Data { get; private set; }

        public bool IsValid
        {
            get { return _isValid; }
            set { Set(() => IsValid, ref _isValid, value); }
        }

        public string Name
        {
            get { return _name; }
            set { Set(() => Name, ref _name, value); }
        }

        public ItemModel(IGetId data, string name, bool isValid, IShowItemOperate opreate)
        {
            Data = data;
            Name = name;
            _operate = opreate;
            IsValid = isValid;
        }

        protected override void Initialize()
        {
            base.Initialize();
        }

       
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SelectCommand = new RelayCommand(Select);
            RemoveCommand = new RelayCommand(Remove);
        }

        public ICommand SelectCommand { get; set; }
        public ICommand RemoveCommand { get; set; }

        private void Remove()
        {
            _operate.RemoveItemModel(this);
        }

        private void Select()
        {
            _operate.SelectSpareItemModel(this);
        }


        /// <summary>
        /// Replaces the validity flag and the whole conflict list in one SyncContextSend call; a
        /// null infos leaves the list empty. For example, SetStatus(false, two conflicts) gives
        /// IsValid false with exactly those two entries, and a later SetStatus(true) empties the
        /// list again.
        /// </summary>
        public void SetStatus(bool isValid, IEnumerable<ConflictInfo> infos = null)
        {
            SyncContextSend(() =>
            {
                IsValid = isValid;

                _conflictItems.Clear();
                if (infos == null)
                    return;
                foreach (var info in infos)
                {
                    _conflictItems.Add(info);
                }
            });
        }
        /// <summary>
        /// Data must be set, because the id is read from it.
        /// </summary>
        public string GetId()
        {
            return Data.GetId();
        }
    }
}
