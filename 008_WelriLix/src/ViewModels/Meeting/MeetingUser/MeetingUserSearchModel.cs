/*
 * Filters a WPF collection view of meeting user items by name. SetUserItems must run first to
 * obtain the collection's default view. SearchCommand then trims SearchText, passes it to the
 * StartSearch callback and installs a filter on that view. Text that is empty or only whitespace
 * resets the filter so every item shows.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.MeetingUser
{
    /// <summary>
    /// 会议用户搜索模型
    /// </summary>
    public class MeetingUserSearchModel : CommonModelBase
    {
        private string _searchText;
        private bool _isSearch;
        private ICollectionView _cvView;

        /// <summary>
        /// 是否是搜索
        /// </summary>
        public bool IsSearch
        {
            get { return _isSearch; }
            set { Set(() => IsSearch, ref _isSearch, value); }
        }

        /// <summary>
        /// 搜索的文本
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set { Set(() => SearchText, ref _searchText, value); }
        }
        /// <summary>
        /// 搜索的命令
        /// </summary>
        public ICommand SearchCommand { get; set; }

        /// <summary>
        /// 开始搜索动作
        /// </summary>
        public Action<string> StartSearch { get; set; }

        protected override void RegisterEvent()
        {
            base.RegisterEvent();
            SearchCommand = new RelayCommand(Search);
        }

        public void SetUserItems(object userItems)
        {
            // WPF returns one shared default view per collection, so this filter affects every
            // control bound to that collection through its default view.
            _cvView = CollectionViewSource.GetDefaultView(userItems);
        }

        private void Search()
        {
            // Before SetUserItems the command does nothing, and StartSearch is not called.
            if (_cvView == null)
            {
                return;
            }

            var text = SearchText?.Trim();
            StartSearch?.Invoke(text);

            if (string.IsNullOrEmpty(text))
            {
                // Assigning Filter makes the view refresh, so a cleared search shows every item
                // again at once.
                _cvView.Filter = _ => true;
                return;
            }

            _cvView.Filter = item =>
            {
                // 按照名字进行搜索，名字包含搜索文本即匹配
                var viewModel = item as MeetingUserItemModel;
                if (viewModel == null)
                {
                    // Items that are not user rows always stay visible.
                    return true;
                }
                // string.Contains is ordinal and case-sensitive: "ab" matches "xaby" but not
                // "XABY".
                return viewModel.GetName().Contains(text);
            };
        }
    }
}
