/*
 * Runs the history panel of one chat window for a single user or group target: paging through
 * stored messages, filtering by a picked day, and text search with paging done in memory. The
 * constructor hooks the navigator, buttons and tab control, and Dispose unhooks the same handlers.
 * The isSearch flag picks between two paths. In normal mode, page changes query ChatHistoryHelper
 * on a background task, anchored on the first and last server times of the shown page, and draw
 * the result on the dispatcher. In search mode, every match is loaded once into lstSearchData,
 * copied or day-filtered into lstSearchDataTemp, and sliced into pages counted back from the
 * newest entry. The facde property must be set before anything reaches InitRecordProxy.
 */
using WelriLix.Common;
using WelriLix.core;
using WelriLix.mvc.Common.ClassInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using WelriLix.mvc.Common.ProcessProcotol;
using agsXMPP.protocol.client;
using WelriLix.PlainObject;
using System.Windows.Threading;
using WelriLix.Ui.Controls.WPF.Controls;
using WelriLix.PlainObject.Sqlite;
using WelriLix.Ui.Controls;

namespace WelriLix.mediators
{
    public class ChatHistoryMessageMediator : IMediator
    {
        /// <summary>
        /// Prefix for Key, so target "u1" gives the key "History_u1".
        /// </summary>
        public static String FLAG = "History_";
        /// <summary>
        /// Read once from the constructor's ref argument; a later reassignment of the caller's
        /// variable does not reach this copy.
        /// </summary>
        String targetId;
        /// <summary>
        /// Null until InitRecordProxy fetches it from facde, then kept for the mediator's life;
        /// Dispose nulls it again.
        /// </summary>
        proxys.MessageRecordProxy recordProxy;
        IChatWindowCommonElement chatWindow;
        bool isGroup;
        ChatMediatorBase chatBase;
        /// <summary>
        /// Chosen from isGroup in the constructor and passed to every ChatHistoryHelper query.
        /// </summary>
        MessageType _msgType;

        /// <summary>
        /// Mtime of the first and last server-flagged message on the page shown in normal mode;
        /// Previous and Next queries anchor on these. A page with no server message leaves them
        /// null, so Previous then issues the same query as Last and Next the same as First.
        /// </summary>
        string _firstServerMessageDate;
        string _lastServerMessageDate;

        /// <summary>
        /// True after a text search: page changes and day picks then work on the in-memory results
        /// instead of the store. GetLastPageData and GetAllPageDataMethod clear it.
        /// </summary>
        bool isSearch;

        /// <summary>
        /// All search matches sorted by id; lstSearchDataTemp holds the slice being paged, either a
        /// copy of all matches or those on the picked day.
        /// </summary>
        List<SearchData> lstSearchData = new List<SearchData>();
        List<SearchData> lstSearchDataTemp = new List<SearchData>();
        /// <summary>
        /// Row count per GetPageData query; its sign, not the navigator's PageSize, sets the query
        /// direction.
        /// </summary>
        int _pageCount = 20;
        /// <summary>
        /// Search page last drawn; -1 means none, so the next ShowSearchInfo always draws.
        /// </summary>
        int _curSearchPageIndex = -1;
        /// <summary>
        /// Normal-mode page last shown; GetPageType compares the new index with it to tell Previous
        /// from Next.
        /// </summary>
        int _curPageIndex;

        /// <summary>
        /// Only reads its ref arguments; after the handlers are wired, the window raises every
        /// action on this mediator.
        /// </summary>
        public ChatHistoryMessageMediator(ChatMediatorBase chatBase, IChatWindowCommonElement win, ref String targetid, ref bool isGroup)
        {
            this.chatWindow = win;
            this.targetId = targetid;
            this.isGroup = isGroup;
            this.chatBase = chatBase;

            //重新计算报好
            chatWindow.NavigatorHistoryMeg.PageChanged += new Ui.Controls.WPF.Controls.Navigator.PageChangedRouteEventHandler(navigator_PageChanged);
            //在Datepicker中选择 时间的弹出事件
            chatWindow.NavigatorHistoryMeg.SelectedData += new Ui.Controls.WPF.Controls.Navigator.SelectedDateEventHandler(navigator_SelectedData);

            //搜索聊天记录
            chatWindow.NavigatorHistoryMeg.SearchMessage += new Ui.Controls.WPF.Controls.Navigator.SearchMessageEventHandler(NavigatorHistoryMeg_SearchMessage);

            // The manage button is shown here and opens the separate message manager through
            // BtnMessageInfo_Click.
            chatWindow.NavigatorHistoryMeg.btnMessageManage.Visibility = Visibility.Visible;
            chatWindow.NavigatorHistoryMeg.btnMessageManage.Click += new RoutedEventHandler(BtnMessageInfo_Click);
            chatWindow.BtnMessageInfo.Click += new RoutedEventHandler(BtnShowHistory_Click);
            chatWindow.HistoryTableControl.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(HistoryTable_SelectionChanged);
            chatWindow.BtReturn.Click += new RoutedEventHandler(BtReturn_Click);

            _msgType = isGroup ? MessageType.groupchat : MessageType.chat;
        }

        #region  IMediator
        /// <summary>
        /// Each removal passes a new delegate for the same method and instance, which detaches the
        /// one added in the constructor.
        /// </summary>
        public void Dispose()
        {
            chatWindow.NavigatorHistoryMeg.PageChanged -= new Ui.Controls.WPF.Controls.Navigator.PageChangedRouteEventHandler(navigator_PageChanged);
            chatWindow.NavigatorHistoryMeg.SelectedData -= new Ui.Controls.WPF.Controls.Navigator.SelectedDateEventHandler(navigator_SelectedData);
            chatWindow.NavigatorHistoryMeg.SearchMessage -= new Ui.Controls.WPF.Controls.Navigator.SearchMessageEventHandler(NavigatorHistoryMeg_SearchMessage);

            chatWindow.NavigatorHistoryMeg.btnMessageManage.Click -= new RoutedEventHandler(BtnMessageInfo_Click);
            chatWindow.BtnMessageInfo.Click -= new RoutedEventHandler(BtnShowHistory_Click);
            chatWindow.HistoryTableControl.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(HistoryTable_SelectionChanged);
            chatWindow.BtReturn.Click -= new RoutedEventHandler(BtReturn_Click);

            lstSearchData.Clear();
            lstSearchDataTemp.Clear();
            lstSearchDataTemp = null;
            lstSearchDataTemp = null;

            recordProxy = null;
            chatWindow = null;
        }
        public IFacde facde { get; set; }
        public string Key { get { return FLAG + targetId; } }
        /// <summary>
        /// Null when the chat window is not a WPF Window.
        /// </summary>
        public System.Windows.Threading.DispatcherObject GetViewUI()
        {
            return chatWindow as Window;
        }
        /// <summary>
        /// No notifications are subscribed, so HandNotification receives nothing to act on.
        /// </summary>
        public List<string> LstNotification()
        {
            return null;
        }
        public void HandNotification(INotification action)
        {
        }
        #endregion

        /// <summary>
        /// 每次传递targetID都有可能改变
        /// </summary>
        void InitRecordProxy()
        {
            // Picks the group or whisper record proxy once from isGroup; the as-cast yields null
            // if the facade returns another type.
            if (recordProxy == null)
            {
                if (isGroup)
                    recordProxy = facde.GetProxy("GroupMessageRecord") as proxys.MessageRecordProxy;
                else
                    recordProxy = facde.GetProxy("WhisperMessageRecord") as proxys.MessageRecordProxy;
            }
        }

        /// <summary>
        /// 最新的
        /// </summary>
        public void GetLastPageData()
        {
            // Leaves search mode and hides the return popup before reloading the newest page.
            isSearch = false;
            SetSearchVisible(false);

            // 翻页控件停在末页，之前的页才能翻到
            InitRecordProxy();
            var navigator = chatWindow.NavigatorHistoryMeg;
            navigator.TotalCount = recordProxy.GetCount(targetId);
            // _curPageIndex is set along with the navigator, so a later GetPageType compares
            // against the last page. If PageCount is 3, both become 3.
            navigator.PageIndex = _curPageIndex = navigator.PageCount;

            GetPageData(PageType.Last);
        }

        public void GetPageData(PageType _pageType)
        {
            // Shows the overlay on the calling UI thread before the query moves to the thread
            // pool.
            Loading(true);
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
                sw.Start();

                Boolean isShowFirst = false;
                String haveMtime;
                int count;
                // First and Next pass a count of -20 and scroll to the top; Previous and Last pass
                // +20 and scroll to the end. First and Last pass no anchor; Previous anchors on
                // the shown page's first server time, Next on its last.
                switch (_pageType)
                {
                    case PageType.First:
                        haveMtime = null;
                        count = _pageCount * -1;
                        isShowFirst = true;
                        break;

                    case PageType.Previous:
                        haveMtime = _firstServerMessageDate;
                        count = _pageCount;
                        isShowFirst = false;
                        break;

                    case PageType.Next:
                        haveMtime = _lastServerMessageDate;
                        count = _pageCount * -1;
                        isShowFirst = true;
                        break;

                    case PageType.Last:
                    default:
                        haveMtime = null;
                        count = _pageCount;
                        isShowFirst = false;
                        break;
                }

                List<IChatMessageModel> lstModel = ChatHistoryHelper.Instance.GetList(targetId, haveMtime, count, _msgType, false).ToList();
                sw.Stop();
                // An empty result only hides the overlay: the old page stays on screen and both
                // anchors keep their values.
                if (!lstModel.Any())
                {
                    DispatcherHelper.BeginInvoke(() =>
                    {
                        Loading(false);
                    });
                    return;
                }

                // Only server-flagged messages set the anchors, and they are updated on the worker
                // thread before the page is drawn.
                IChatMessageModel tempServerModel = lstModel.FirstOrDefault(m => m.IsServer == true);
                _firstServerMessageDate = tempServerModel == null ? null : tempServerModel.Mtime;

                tempServerModel = lstModel.LastOrDefault(m => m.IsServer == true);
                _lastServerMessageDate = tempServerModel == null ? null : tempServerModel.Mtime;

                // The box is cleared here on the dispatcher, not before the query, so the old page
                // stays visible while loading.
                DispatcherHelper.BeginInvoke(() =>
                {
                    chatWindow.HistoryMessageBox.Document.Blocks.Clear();
                    ShowMessage(lstModel, isShowFirst);
                    Loading(false);
                });
            });
        }

        /// <summary>
        /// Hidden rather than Collapsed keeps the overlay's layout space; the label Tag mirrors the
        /// state as the string "True" or "False".
        /// </summary>
        void Loading(bool isLoading)
        {
            if (isLoading)
            {
                chatWindow.GridLoading.Visibility = Visibility.Visible;
                chatWindow.LabelLoading.Tag = "True";
            }
            else
            {
                chatWindow.GridLoading.Visibility = Visibility.Hidden;
                chatWindow.LabelLoading.Tag = "False";
            }
        }

        /// <summary>
        /// Appends to the box as it is (callers clear it first), then scrolls to the top for First
        /// or Next and to the end otherwise.
        /// </summary>
        void ShowMessage(IEnumerable<IChatMessageModel> lstModel, bool isShowFirst)
        {
            List<IChatMessageModel> lstLocalModel = lstModel.ToList();
            HistoryMessageHelper historyMessageHelper = new HistoryMessageHelper();
            historyMessageHelper.AppendMessage(lstLocalModel, chatWindow.HistoryMessageBox, chatBase.FileReceiveKey);

            if (isShowFirst)
                chatWindow.HistoryMessageBox.ScrollToHome();
            else
                chatWindow.HistoryMessageBox.ScrollToEnd();
        }

        /// <summary>
        /// 获取所有消息
        /// </summary>
        public void GetAllPageDataMethod()
        {
            // Runs synchronously with no loading overlay, and pages by navigator index through
            // recordProxy instead of time anchors.
            isSearch = false;
            SetSearchVisible(false);

            InitRecordProxy();

            chatWindow.HistoryMessageBox.Document.Blocks.Clear();
          
            String tempTargetID = targetId.Trim();
            userHistoryModel m = new userHistoryModel();
            m.UserNo = tempTargetID;
            int count = recordProxy.GetCount(targetId);

            // With no records, the box stays empty and the navigator keeps its earlier total.
            if (count > 0)
            {
                var navigator = chatWindow.NavigatorHistoryMeg;
                // Drops any day picked on the navigator, so paging covers every record again.
                navigator.selectTime = null;
                navigator.TotalCount = count;

                navigator.PageIndex = navigator.PageCount;

                SearchChatMessage(targetId, navigator.PageIndex, null, null, navigator.PageSize);
            }
            else
                chatWindow.HistoryMessageBox.Document.Blocks.Clear();
        }

        /// <summary>
        /// Synchronous store query for one navigator page, with optional date bounds sent as
        /// "yyyy-MM-dd HH:mm:ss"; a null date leaves that bound unset. Unlike ShowSearchInfo, it
        /// hooks no context callback.
        /// </summary>
        void SearchChatMessage(String userNo, int pageIndex, DateTime? startDate, DateTime? endDate, int pageSize)
        {
            chatWindow.HistoryMessageBox.Document.Blocks.Clear();

            userHistoryModel m = new userHistoryModel();
            m.UserNo = userNo;
            m.PageIndex = pageIndex;
            m.PageSize = pageSize;
            m.Mtime = null;
            if (startDate.HasValue)
            {
                m.StartDate = startDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
            }
            if (endDate.HasValue)
            {
                m.EndDate = endDate.Value.ToString("yyyy-MM-dd HH:mm:ss");
            }

            List<IChatMessageModel> lstModel = recordProxy.GetList(m);

            // A null or empty result leaves the box empty.
            if (lstModel != null && lstModel.Count > 0)
            {
                HistoryMessageHelper historyMegHelper = new HistoryMessageHelper();
                historyMegHelper.AppendMessage(lstModel, chatWindow.HistoryMessageBox, this.chatBase.FileReceiveKey);
                chatWindow.HistoryMessageBox.ScrollToEnd();
            }
        }

        //Datepicker, 汇总分页时事件
        void navigator_PageChanged(object sender, Ui.Controls.WPF.Controls.PageChangedEventArgs e)
        {
            if (isSearch)
            {
                // The navigator raises this for the page already shown too, so the box just
                // cleared is drawn again.
                chatWindow.HistoryMessageBox.Document.Blocks.Clear();
                ClearSearchPageIndex();
                ShowSearchInfo(e.CurrentPageIndex);
            }
            else
            {
                // Normal mode turns the new index into a fetch direction relative to the page
                // shown.
                GetPageData(GetPageType(e.CurrentPageIndex));
            }

        }

        /// <summary>
        /// 由翻到的页号得出翻页方式：首页、末页，或相对上次的页号向前、向后
        /// </summary>
        PageType GetPageType(int pageIndex)
        {
            // With PageCount 5 and _curPageIndex 3: index 1 gives First, 5 gives Last, 2 gives
            // Previous and 4 gives Next. A jump of several pages is still served by one step from
            // the shown page's boundary time.
            PageType pageType;
            if (pageIndex <= 1)
                pageType = PageType.First;
            else if (pageIndex >= chatWindow.NavigatorHistoryMeg.PageCount)
                pageType = PageType.Last;
            else if (pageIndex < _curPageIndex)
                pageType = PageType.Previous;
            else
                pageType = PageType.Next;
            _curPageIndex = pageIndex;
            return pageType;
        }

        /// <summary>
        /// 查找分页的数据
        /// </summary>
        /// <param name="pageIndex"></param>
        void ShowSearchInfo(int pageIndex)
        {
            // A call for the index already shown is ignored so the box is not redrawn; after the
            // box is cleared, ClearSearchPageIndex must run first, or a page equal to the old
            // index would show nothing.
            if (_curSearchPageIndex == pageIndex)
            {
                return;
            }

            _curSearchPageIndex = pageIndex;
            int pageSize = chatWindow.NavigatorHistoryMeg.PageSize;
            // Pages count back from the newest entry. With 45 entries, PageSize 20 and PageCount
            // 3: page 3 ends at 44 (entries 25–44), page 2 at 24 (5–24), and page 1 at 4 (0–4), so
            // the first page is the short one.
            int endIndex = lstSearchDataTemp.Count - 1 - (chatWindow.NavigatorHistoryMeg.PageCount - pageIndex) * pageSize;

            // A negative endIndex, meaning a page before the data, draws nothing.
            if (lstSearchDataTemp != null && endIndex >= 0)
            {
                List<IChatMessageModel> lst = new List<IChatMessageModel>();
                // Walks backward from endIndex and inserts each entry at the front, so the page
                // stays in ascending order.
                for (int i = 0; i < pageSize; i++)
                {
                    int index = endIndex - i;
                    if (index < 0)
                        break;
                    lst.Insert(0, lstSearchDataTemp[index].Data);
                }

                HistoryMessageHelper historyMegHelper = new HistoryMessageHelper();
                // AppendMessage returns one decoder per drawn message; each gets a callback that
                // opens that hit's context through ShowMessageContext.
                foreach (var decoder in historyMegHelper.AppendMessage(lst, chatWindow.HistoryMessageBox, this.chatBase.FileReceiveKey))
                {
                    decoder.ShowSyncContextText(() =>
                    {
                        ShowMessageContext(decoder);
                    });
                }
                chatWindow.HistoryMessageBox.ScrollToEnd();
            }
        }
        /// <summary>
        /// Does nothing when the window has no context control or that control has no model.
        /// </summary>
        void ShowMessageContext(RichTextboxDecoder decoder)
        {
            var controlmodel = chatWindow.MsgContextControl?.GetControlModel();
            if (controlmodel == null)
            {
                return;
            }

            controlmodel.ShowContextModel(decoder.Model);
        }
        /// <summary>
        /// 日期筛选事件
        /// </summary>
        void navigator_SelectedData(object sender, SelectDateEventArgs e)
        {
            (chatWindow as Window).Dispatcher.Invoke(DispatcherPriority.Normal, new Action(delegate
            {
                // Invoke runs synchronously on the window's dispatcher, so the box and navigator
                // are touched on the UI thread.
                chatWindow.HistoryMessageBox.Document.Blocks.Clear();
                // The picked day becomes the range from 00:00:00 to 23:59:59 of that date.
                DateTime startDate = Convert.ToDateTime(string.Format("{0} 00:00:00", e.selectDateTime.Value.ToString("yyyy-MM-dd")));
                DateTime endDate = Convert.ToDateTime(string.Format("{0} 23:59:59", e.selectDateTime.Value.ToString("yyyy-MM-dd")));
                var navigator = chatWindow.NavigatorHistoryMeg;

                if (isSearch)
                {
                    SetSearchVisible(true);
                    // When there are no full results, lstSearchDataTemp stays cleared, so the day
                    // shows zero entries.
                    lstSearchDataTemp.Clear();
                    int dataCount = 0;
                    if (lstSearchData != null && lstSearchData.Count > 0)
                    {
                        // Filters the full match list, so picking another day never needs a new
                        // store query.
                        lstSearchDataTemp = lstSearchData.Where(m => m.Mtime >= startDate && m.Mtime <= endDate).ToList();
                        dataCount = lstSearchDataTemp.Count;
                    }
                    navigator.TotalCount = dataCount;

                    // The page index set here can equal the index last shown for a different day,
                    // so it is forgotten before the day's results are drawn into the cleared box.
                    navigator.PageIndex = navigator.PageCount;

                    // The count is shown even when it is zero; in that case the cleared box stays
                    // empty.
                    SetSearchCount(dataCount);
                    if (dataCount > 0)
                    {
                        ClearSearchPageIndex();
                        ShowSearchInfo(navigator.PageIndex);
                    }
                }
                else
                {
                    // Uses recordProxy without InitRecordProxy, so an earlier GetLastPageData,
                    // GetAllPageDataMethod or search must have set it.
                    int count = recordProxy.GetCount(targetId, startDate, endDate);

                    navigator.TotalCount = count;
                    navigator.PageIndex = navigator.PageCount;

                    if (count > 0)
                    {
                        SearchChatMessage(targetId, navigator.PageIndex, startDate, endDate, navigator.PageSize);
                    }
                }
            }));
        }

        /// <summary>
        /// 设置搜索后的数量
        /// </summary>
        /// <param name="count"></param>
        void SetSearchCount(int count)
        {
            // -1 marks a search still running; any other value is shown as the result total.
            if (count == -1)
                chatWindow.TbSearchResult.Text = "正在搜索，请稍等...";
            else
                chatWindow.TbSearchResult.Text = string.Format("共搜索到了{0}条数据。", count);
        }

        /// <summary>
        /// 搜索指定TargetID的消息
        /// 并且在聊天窗口中显示
        /// </summary>
        void NavigatorHistoryMeg_SearchMessage(object sender, Ui.Controls.WPF.Controls.SearchMessageEventArgs e)
        {
            // Whitespace-only input shows a dialog and leaves the current mode and page untouched.
            if (string.IsNullOrEmpty(e.searchMessageContent.Trim()))
            {
                chatBase.ShowDialog("请输入查找内容。", "提示");
                return;
            }

            isSearch = true;
            SetSearchVisible(true);

            String startTime = String.Empty;
            String endTime = String.Empty;
            // Ranges 0, 1 and 2 start one month, three months and one year before now; 3 and any
            // other value leave startTime as String.Empty, and endTime is always empty.
            switch (e.searchTimeRange)
            {
                #region 时间选择
                case 0:
                    startTime = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd HH:mm:ss");
                    break;

                case 1:
                    startTime = DateTime.Now.AddMonths(-3).ToString("yyyy-MM-dd HH:mm:ss");
                    break;

                case 2:
                    startTime = DateTime.Now.AddYears(-1).ToString("yyyy-MM-dd HH:mm:ss");
                    break;

                case 3:
                    startTime = String.Empty;
                    break;
                #endregion
            }

            endTime = String.Empty;

            SearchHistoryMessage(targetId, startTime, endTime, e.searchMessageContent.Trim());
        }

        /// <summary>
        /// Leaves search mode and returns to the newest stored page.
        /// </summary>
        void BtReturn_Click(object sender, RoutedEventArgs e)
        {
            GetLastPageData();
        }

        /// <summary>
        /// 消息记录：显示历史消息栏的消息记录页（最新一页），在这页上再点一下收起
        /// </summary>
        void BtnShowHistory_Click(object sender, RoutedEventArgs e)
        {
            // A second click while the history tab is shown collapses the panel.
            var table = chatWindow.HistoryTableControl;
            if (table.Visibility == Visibility.Visible && table.SelectedItem == chatWindow.TbItemHistory)
            {
                table.Visibility = Visibility.Collapsed;
                return;
            }
            table.Visibility = Visibility.Visible;
            // Setting SelectedItem to the item already selected raises no SelectionChanged, so
            // that case loads directly; otherwise the selection change triggers the load.
            if (table.SelectedItem == chatWindow.TbItemHistory)
                GetLastPageData();
            else
                table.SelectedItem = chatWindow.TbItemHistory;
        }

        /// <summary>
        /// 切到消息记录页时显示最新一页历史消息
        /// </summary>
        void HistoryTable_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event, so the OriginalSource check ignores selection
            // changes bubbling up from selectors nested inside the tabs.
            if (e.OriginalSource == chatWindow.HistoryTableControl && chatWindow.HistoryTableControl.SelectedItem == chatWindow.TbItemHistory)
            {
                GetLastPageData();
            }
        }

        void BtnMessageInfo_Click(object sender, RoutedEventArgs e)
        {
            WelriLix.messagemanager.ShowMessageRecordArgs arg = new messagemanager.ShowMessageRecordArgs();
            if (isGroup)
            {
                // A group target id starting with "group_" opens the manager as a space, "third_"
                // as a project group (both on its group tab), and any other group id as a
                // discussion.
                if (targetId.StartsWith("group_"))
                {
                    arg.ChatType = ChatType.Space;
                }
                else if (targetId.StartsWith("third_"))
                {
                    arg.ChatType = ChatType.MainProjectChat;
                }
                else
                {
                    arg.ChatType = ChatType.Discussion;
                }
            }
            else
            {
                arg.ChatType = ChatType.Single;
            }
            // Single chats look up the user; group chats look up the group model by the same id.
            if (!isGroup)
                arg.Target = proxys.UserProxy.Instance.GetUserBy(targetId);
            else
                arg.Target = mvc.proxys.GroupDir.GroupFactory.GetGroupModel(targetId);

            if (arg.Target == null)
            {
                arg = null;
            }

            // Sent in every case; the argument is null when the target could not be found.
            facde.SendNotification("_openMessageManager", arg);
        }

        /// <summary>
        /// 搜索历史记录
        /// </summary>
        /// <param name="targetId">对方ID</param>
        /// <param name="startTime">搜索开始时间</param>
        /// <param name="endTime">搜索结束时间</param>
        /// <param name="searchContent">搜索内容</param>
        void SearchHistoryMessage(String targetId, String startTime, String endTime, String searchContent)
        {
            // The targetId parameter shadows the field of the same name; the only caller passes
            // that field.
            InitRecordProxy();

            chatWindow.HistoryMessageBox.Document.Blocks.Clear();
            var navigator = chatWindow.NavigatorHistoryMeg;

            // Both lists are emptied on the UI thread before the background fill, and the result
            // text shows the searching message until it finishes.
            lstSearchDataTemp.Clear();
            lstSearchData.Clear();
            int dataCount = 0;

            SetSearchCount(-1);
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                userHistoryModel m = new userHistoryModel();
                HistoryMessageHelper historyMegHelper = new HistoryMessageHelper();
                m.UserNo = targetId.Trim();


                m.StartDate = startTime;
                m.EndDate = endTime;
                m.Message = searchContent;

                List<IChatMessageModel> lstModel = recordProxy.GetList(m);
                int count = 0;
                if (lstModel != null && lstModel.Count > 0)
                {
                    // Store results are checked again by the helper's content match, then sorted
                    // by ascending id, so the highest ids land on the last page.
                    lstModel = lstModel.Where(mdl => historyMegHelper.CheckChatMessageIsSearch(searchContent, mdl)).ToList();
                    lstModel.Sort(delegate(IChatMessageModel mdl1, IChatMessageModel mdl2)
                    {
                        return mdl1.id.CompareTo(mdl2.id);
                    });

                    // Each match gets two separate SearchData objects, one in each list, sharing
                    // the same model.
                    lstModel.ForEach(mdl =>
                    {
                        lstSearchData.Add(new SearchData(mdl, DataType.Chat, mdl.Mtime));
                        lstSearchDataTemp.Add(new SearchData(mdl, DataType.Chat, mdl.Mtime));
                    });

                }

                dataCount = lstSearchDataTemp.Count;
                // Navigator, count text and first page are updated on the dispatcher once the
                // lists are filled; paging starts at the last page, which holds the highest ids.
                DispatcherHelper.BeginInvoke(() =>
                {
                    navigator.selectTime = null;
                    navigator.TotalCount = dataCount;

                    SetSearchCount(dataCount);

                    navigator.PageIndex = navigator.PageCount;
                    ClearSearchPageIndex();
                    ShowSearchInfo(navigator.PageIndex);
                });
            });
        }

        void ClearSearchPageIndex()
        {
            // Any real page index differs from -1, so the next ShowSearchInfo call draws.
            _curSearchPageIndex = -1;
        }

        void SetSearchVisible(bool isVisible)
        {
            // A search hit's context lies over the box: the newest page or new results show again.
            chatWindow.MsgContextControl.Visibility = Visibility.Collapsed;
            if (isVisible)
            {
                // The return popup is shown only in search mode; BtReturn_Click leads back to the
                // newest page.
                chatWindow.PupReturn.Visibility = Visibility.Visible;
            }
            else
            {
                chatWindow.PupReturn.Visibility = Visibility.Collapsed;
            }
        }
    }

    public class DinoComparer : IComparer<IChatMessageModel>
    {
        /// <summary>
        /// Null sorts before any model and two nulls are equal; otherwise models order by id, so a
        /// null compared with a model gives -1.
        /// </summary>
        public int Compare(IChatMessageModel x, IChatMessageModel y)
        {
            if (x == null)
            {
                if (y == null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else
            {
                // If y is null, x is greater. 
                if (y == null)
                {
                    return 1;
                }
                else
                {
                    return x.id.CompareTo(y.id);
                }
            }
        }
    }

    /// <summary>
    /// Pairs a message with its time, parsed once so day filtering compares DateTime values.
    /// </summary>
    public class SearchData
    {
        DateTime mTime;
        public SearchData(IChatMessageModel data, DataType dataType, String mTime)
        {
            this.Data = data;
            this.DataType = dataType;
            // Convert.ToDateTime throws on an unparsable string, so a bad Mtime fails
            // construction; a null string gives DateTime.MinValue.
            this.mTime = Convert.ToDateTime(mTime);
        }

        public IChatMessageModel Data
        {
            get;
            set;
        }
        public DataType DataType
        {
            get;
            set;
        }
        /// <summary>
        /// Read-only: fixed at construction, while Data and DataType stay settable.
        /// </summary>
        public DateTime Mtime
        {
            get
            {
                return mTime;
            }
        }
    }
}
