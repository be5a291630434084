/*
 * Holds one group of meeting users, chosen by the constructor flag, together with its display
 * title, its online and total counts and a search sub-model. Setting OnlineCount or TotalCount
 * rebuilds Title through UpdateCount: a speaking group always keeps its fixed title, and any other
 * group shows "(online/total)". SetUserItems and UseStartSearch only forward to SearchModel, so
 * the caller must hand over the item collection and the search callback before searching does
 * anything.
 */
using System;
using GalaSoft.MvvmLight;
using WelriLix.ViewModels.Common;

namespace WelriLix.ViewModels.Meeting.MeetingUser
{
    public class MeetingUserItemGroupModel : CommonModelBase
    {
        private int _onlineCount;
        private int _totalCount;
        
        private bool _canSearch;

        /// <summary>
        /// 是否可以搜索
        /// </summary>
        public bool CanSearch
        {
            get { return _canSearch; }
            set { Set(() => CanSearch, ref _canSearch, value); }
        }

        public bool IsSpeak { get; set; }
        
        /// <summary>
        /// 总人数
        /// </summary>
        public int TotalCount
        {
            get { return _totalCount; }
            set
            {
                // UpdateCount runs on every assignment, even when Set saw no change, so Title is
                // rebuilt each time.
                Set(() => TotalCount, ref _totalCount, value);
                UpdateCount();
            }
        }

        private string _title;
        /// <summary>
        /// 成员类型标题
        /// </summary>
        public string Title
        {
            get { return _title; }
            set
            {
                Set(() => Title, ref _title, value);
            }
        }
        
        /// <summary>
        /// 在线人数
        /// </summary>
        public int OnlineCount
        {
            get { return _onlineCount; }
            set
            {
                Set(() => OnlineCount, ref _onlineCount, value);
                // Example: OnlineCount 3 with TotalCount 10 gives the non-speak title "观众席(3/10)".
                UpdateCount();
            }
        }

        /// <summary>
        /// Replaces any earlier callback; SearchModel calls it with the trimmed text before it
        /// applies the filter.
        /// </summary>
        public void UseStartSearch(Action<string> searchAction)
        {
            // 使用开始搜索，这样一来上层可以针对这个搜索做一些屏蔽操作
            SearchModel.StartSearch = searchAction;
        }
        /// <summary>
        /// 搜搜视图模型
        /// </summary>
        public MeetingUserSearchModel SearchModel { get; } = new MeetingUserSearchModel();

        public MeetingUserItemGroupModel(bool isSpeak)
        {
            // IsSpeak has no change notification and is set before Title here; changing it later
            // leaves Title stale until a count setter runs UpdateCount.
            IsSpeak = isSpeak;
            Title = isSpeak ? "主席台发言席" : "观众席";
        }
        
        /// <summary>
        /// 更新人数数目
        /// </summary>
        public void UpdateCount()
        {
            if (IsSpeak)
            {
                Title = "主席台发言席";
                return;
            }
            Title = $"观众席({OnlineCount}/{TotalCount})";
        }

        public void SetUserItems(object userItems)
        {
            SearchModel.SetUserItems(userItems);
        }
    }
}
