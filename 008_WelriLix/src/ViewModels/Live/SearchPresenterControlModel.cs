/*
 * Backs a search box for choosing a presenter from one group's members. SetItems refills the
 * presenter list by matching each member to a node in OrganizationDataProxy.NodeLst. A default
 * collection view over that same list is filtered by SearchTextChanged against pinyin spellings.
 * SelectUser raises SearchPresenterCompleted with the chosen node, and ClearSearchText resets the
 * selection and the text.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.Common;
using WelriLix.ViewModels.Common;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using System.Collections.ObjectModel;
using WelriLix.proxys;
using WelriLix.proxys.vos;

namespace WelriLix.ViewModels.Live
{
    /// <summary>
    /// 搜索主持人模型
    /// </summary>
    public class SearchPresenterControlModel : CommonModelBase
    {
        /// <summary>
        /// 主持人列表
        /// </summary>
        private ObservableCollection<PropertyNodeItem> _presenterItems;

        /// <summary>
        /// 选中主持人
        /// </summary>
        private PropertyNodeItem _selectPresenter;

        /// <summary>
        /// 左侧列表绑定数据
        /// </summary>
        private ICollectionView _view;

        /// <summary>
        /// 搜索框内文本
        /// </summary>
        private string _searchText;

        /// <summary>
        /// 搜索框内文本
        /// </summary>
        public string SearchText
        { 
            get { return _searchText; }
            set { Set("SearchText", ref _searchText, value); }
        }

        /// <summary>
        /// 选择完成委托
        /// </summary>
        /// <param name="obj">选中用户</param>
        public delegate void SearchPresenterCompletedHandel(PropertyNodeItem obj);

        /// <summary>
        /// 选择完成事件 
        /// </summary>
        public event SearchPresenterCompletedHandel SearchPresenterCompleted;  

        /// <summary>
        /// 选中用户
        /// </summary>
        public PropertyNodeItem SelectPresenter
        {
            get { return _selectPresenter; }
            set { Set("SelectPresenter", ref _selectPresenter, value); }
        }

        /// <summary>
        /// 主持人列表
        /// </summary>
        public ObservableCollection<PropertyNodeItem> PresenterItems
        {
            get { return _presenterItems; }
            set { Set("PresenterItems", ref _presenterItems, value); }
        }

        /// <summary>
        /// 搜索框内文本改变
        /// </summary>
        public ICommand SearchTextChangedCommand
        { get; set; }

        /// <summary>
        /// 选择主持人
        /// </summary>
        public ICommand SelectUserCommand
        { get; set; }

        /// <summary>
        /// 初始化控件事件
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
            _presenterItems= new ObservableCollection<PropertyNodeItem>();
            // The view wraps this exact collection instance. SetItems clears and refills it in
            // place, so the view and its filter keep working, whereas assigning a new list through
            // PresenterItems would leave the view on the old one.
            _view = CollectionViewSource.GetDefaultView(_presenterItems);
        }

        /// <summary>
        /// 注册控件事件
        /// </summary>
        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            this.SearchTextChangedCommand = new GalaSoft.MvvmLight.Command.RelayCommand(this.SearchTextChanged); 
            this.SelectUserCommand=new RelayCommand(this.SelectUser);
        }

        /// <summary>
        /// 搜索框内文字改变时的搜索事件
        /// </summary>
        private void SearchTextChanged()
        {
            // Trim needs SearchText to be non-null. The trimmed text is captured once, so the
            // filter set here keeps matching against it, and assigning Filter makes the view
            // re-run it over all items.
            var text = _searchText.Trim();
            _view.Filter = o =>
            {
                if (string.IsNullOrEmpty(text))
                {
                    return true;
                }
                // An item passes when any of its DisplayNamePinYin strings contains the text,
                // using case-sensitive ordinal matching; for example, "zh" keeps an item whose
                // list holds "zhangsan".
                return (o as PropertyNodeItem).DisplayNamePinYin.Exists(m => m.Contains(text));
            };
        }

        /// <summary>
        /// 清空搜索框文字
        /// </summary>
        public void ClearSearchText()
        {
            // Setting SearchText here does not run the filter itself; the last filter stays on the
            // view until SearchTextChanged runs again.
            SelectPresenter = null;
            SearchText = string.Empty;
        }

        /// <summary>
        /// 设置搜索框支持列表
        /// </summary>
        /// <param name="info">群、讨论组或项目</param>
        /// <returns>列表数量</returns>
        public int SetItems(GroupInfoModelBase info)
        {
            // Each member is resolved through GroupFactory.GetUserNo to a node id, and members
            // with no matching node are skipped and not counted. For example, five members of
            // which four exist in NodeLst give four items and a return of 4, while a member listed
            // twice is added and counted twice.
            _presenterItems.Clear();
            var lst = OrganizationDataProxy.NodeLst;
            var count = 0;
            foreach ( var data in info.Members.ToList())
            {
                var user = lst.
                    FirstOrDefault(m => m.id == GroupFactory.GetUserNo(data));
                if (user!=null)
                {
                    _presenterItems.Add(user);
                    count++;
                }
            }
            _presenterItems.Sort();
            return count;
        }

        /// <summary>
        /// 选择主持人
        /// </summary>
        private void SelectUser()
        {
            // Nothing is raised while no presenter is selected, and the ?. call also skips raising
            // when no handler is attached.
            if (_selectPresenter==null)
            {
                return;
            }
            var selectData = _selectPresenter;
            SearchPresenterCompleted?.Invoke(selectData);
        }
    }
}
