/*
 * Shows the first meeting of one chat group in a chat window. The constructor stores the group id,
 * which the base class reads through GetGroupID, then initializes and loads the list using
 * _selShowType. Initialize sets one item per page and show type 1. AddAllMetting keeps the first
 * loaded meeting, updates HasMetting and calls SetHasMettingComplatedAction. Entering a meeting
 * always uses that first item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.PlainObject.Enum;
using WelriLix.Services;
using WelriLix.ViewModels.ChatHistory;

namespace WelriLix.ViewModels.Live.Chat
{
    public class ChatWinMettingListViewModel:WelriLix.ViewModels.ChatHistory.WorkVideosModel
    {
        private string _groudId;
        private WorkAssistMettingViewModel _firstVideo;
        public Action SetHasMettingComplatedAction;
        private bool _hasMetting;

        public ChatWinMettingListViewModel(string groupid)
            : base(false)
        {
            // Stored before BaseInitialize and GetMettingList, which may read it through
            // GetGroupID.
            _groudId = groupid;
            BaseInitialize();
            GetMettingList(_selShowType);
        }

        public WorkAssistMettingViewModel FirstVideoInfo
        {
            get { return _firstVideo; }
            set { Set("FirstVideoInfo", ref _firstVideo, value); }
        }

        public bool HasMetting
        {
            get { return _hasMetting; }
            set { Set("HasMetting", ref _hasMetting, value); }
        }

        protected override string GetGroupID()
        {
            return _groudId;
        }

        protected override void Initialize()
        {
            // Both values are set before base.Initialize so that the base setup runs with one
            // meeting per page and show type 1.
            this.pageSize = 1;
            this._selShowType = 1;
            base.Initialize();
        }

        protected override void AddAllMetting(List<PlainObject.Live.Json_OneMettingInfo> contents)
        {
            base.AddAllMetting(contents);
            if (MettingItems.Any())
            {
                FirstVideoInfo = MettingItems.First();
                // The callback runs only when the list is non-empty and its first item is
                // non-null. An empty list sets HasMetting to false without the callback and leaves
                // FirstVideoInfo unchanged.
                if (FirstVideoInfo != null)
                {
                    HasMetting = true;
                    if (SetHasMettingComplatedAction != null)
                    {
                        SetHasMettingComplatedAction();
                    }
                }
            }
            else
            {
                HasMetting = false;
            }
        }

        protected override void EnterMetting(WorkAssistMettingViewModel obj)
        {
            // The item passed in is ignored; the first meeting is entered instead.
            if (FirstVideoInfo != null)
                base.EnterMetting(FirstVideoInfo);
        }
    }
}
