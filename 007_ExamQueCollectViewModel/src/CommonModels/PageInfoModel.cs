/*
 * Pages a list of view models for display: ItemsList holds every item and ItemsSource holds the
 * prefix loaded so far. NextPageCommand finds the last loaded item in ItemsList and appends up to
 * one page size more to ItemsSource, setting IsLastPage once nothing is left. Add, InsertFirst,
 * Remove and Clear change ItemsList and, where they apply, ItemsSource.
 */
using GalaSoft.MvvmLight;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Command;
using System.Windows.Input;

namespace ExamQueCollect.ViewModel.CommonModels
{
    /// <summary>
    /// 分页模型
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    public class PageInfoModel<T>:CommonModelBase where T:ViewModelBase
    {
        #region Field

        private ObservableCollection<T> _itemsSource;
        private bool _isLastPage;
        private int _pageIndex;
        private int _pageCount;
        private int _pageSize;
        private ObservableCollection<T> _itemsList;

        #endregion Field


        public ObservableCollection<T> ItemsList
        {
            get
            {
                return _itemsList;
            }
            set
            {
                Set(()=>ItemsList,ref _itemsList,value);
            }
        }
        /// <summary>
        /// 是不是最后一页
        /// </summary>
        public bool IsLastPage
        {
            get { return _isLastPage; }
            set
            {
                Set(() => IsLastPage, ref _isLastPage, value);
            }
        }

        /// <summary>
        /// 数据源
        /// </summary>
        public ObservableCollection<T> ItemsSource
        {
            get
            {
                return _itemsSource;
            }
            set
            {
                Set(() => ItemsSource, ref _itemsSource, value);
            }
        }

        public ICommand NextPageCommand
        {
            get;set;
        }

        /// <summary>
        /// The default page size is 10 items.
        /// </summary>
        public PageInfoModel():this(10)
        {
        }
        public PageInfoModel(int pageSize)
        {
            _pageSize = pageSize;
            _itemsSource = new ObservableCollection<T>();
            _pageIndex = 1;
            _pageCount = 0;
            _itemsList = new ObservableCollection<T>();
        }

        /// <summary>
        /// 注册command命令
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            // Runs from the base constructor, before this class's constructor body sets the page
            // size and collections.
            NextPageCommand = new RelayCommand(NextPage);
        }

        /// <summary>
        /// 根据起始位置，页大小来加载数据
        /// </summary>
        /// <param name="index">起始位置</param>
        /// <param name="pageSize">一次加载的个数</param>
        private void LoadData(int index, int pageSize)
        {
            var count = _itemsList.Count;
            // Counts the items after index: with 25 items and index -1 that is 25; with index 19
            // it is 5.
            var typeCount = count - index - 1;

            // Only a remainder strictly larger than the page keeps IsLastPage false; with 20
            // items, index 9 and page size 10, the remaining 10 load and IsLastPage becomes true.
            if (typeCount > pageSize)
            {
                typeCount = pageSize;
                IsLastPage = false;
            }
            else
            {
                IsLastPage = true;
            }
            // Copies ItemsList positions index+1 through index+typeCount: with index -1 and page
            // size 10 that is 0 to 9, and the next call continues at 10.
            for (int i = index + 1; i <= index + typeCount; i++)
            {
                _itemsSource.Add(_itemsList[i]);
            }
        }

        private void NextPage()
        {
            var last = ItemsSource.LastOrDefault();
            var lastIndex = 0;
            if (last == null)
            {
                // -1 makes LoadData start at position 0 when nothing has been loaded yet.
                lastIndex = -1;
            }
            else
            {
                lastIndex = ItemsList.IndexOf(last);
            }

            LoadData(lastIndex, _pageSize);
        }
        /// <summary>
        /// 插入数据
        /// </summary>
        /// <param name="t"></param>
        public void InsertFirst(T t)
        {
            // Inserts at the top of both lists, ignoring the page size.
            _itemsList.Insert(0, t);
            _itemsSource.Insert(0, t);
        }

        /// <summary>
        /// 增加数据
        /// </summary>
        /// <param name="t"></param>
        public void Add(T t)
        {
            ItemsList.Add(t);
            // A new item shows at once only while the first page is not full; otherwise it waits
            // in ItemsList for NextPage and IsLastPage turns false.
            if (ItemsSource.Count < _pageSize)
            {
                IsLastPage = true;
                ItemsSource.Add(t);
            }
            else
            {
                IsLastPage = false;
            }
        }
        /// <summary>
        /// 删除数据
        /// </summary>
        /// <param name="t"></param>
        public void Remove(T t)
        {
            _itemsList.Remove(t);
            _itemsSource.Remove(t);
            // IsLastPage is changed here only when the full list becomes empty.
            if (!_itemsList.Any())
            {
                IsLastPage = true;
            }
        }
        /// <summary>
        /// 清空数据
        /// </summary>
        public void Clear()
        {
            _itemsList.Clear();
            _itemsSource.Clear();
            // After clearing, IsLastPage is true until Add puts items past the page size back into
            // ItemsList.
            IsLastPage = true;
        }
    }
}
