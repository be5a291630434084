/*
 * Opens and tracks the WPF windows of the meeting module and runs its background meeting queries.
 * The scheduling, copy and edit entry points each build a schedule view model and pass it to one
 * shared window opener. Static fields hold the settings, free-room, video, detail and float
 * windows, so repeated calls reuse or replace them. Each window's Closed handler clears its field.
 * The conflict check and the paged member and sign-in queries call MeetingService, which is
 * resolved from SimpleIoc. The central-meeting calls all go through the CenterHelper property.
 */
using System;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using WelriLix.Common.Extend;
using static WelriLix.DataAccess.XMPP.MyXmppObject;
using WelriLix.mvc.Common.Dialog;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Meeting.MeetingInfo;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Services;
using WelriLix.ViewModels.Meeting.MeetingRoom;
using WelriLix.ViewModels.Meeting.MeetingSchedule;
using WelriLix.ViewModels.Meeting.MeetingUser;
using WelriLix.ViewModels.Meeting.ShowItemControlModel;
using WelriLix.ViewModels.Meeting.VideoMeeting;
using WelriLix.Views;
using WelriLix.Views.Meeting;
using WelriLix.Views.Meeting.Float;
using WelriLix.Views.Meeting.VideoMeeting;
using CenterMeetingLibrary;
using WelriLix.Common;
using WelriLix.Common.Common.Meeting;
using System.Collections.Generic;
using System.Linq;
using WelriLix.Common.Login;
using WelriLix.Common.Receive;
using WelriLix.mvc.Common.ClassInfo;

namespace WelriLix.ViewModels.Meeting
{
    /// <summary>
    /// 会议额外模块的所有拓展服务
    /// <remarks>只要与会议模块相关的任何入口，都可以再此添加拓展方法</remarks>
    /// </summary>
    #region Meeting普通方法

    public static class MeetingExtension
    {

        #region 会议通用拓展
        #region 打开新建会议

        /// <summary>
        /// 打开会议编辑页面
        /// </summary>
        public static void ScheduleMeeting()
        {
            // Seeds the participant list with only the current user, resolved by CurrentUserNo,
            // and then uses the tree-item overload.
            ScheduleMeeting(new[] { OrganizationDataProxy.GetUserNodeItem(UserProxy.Instance.CurrentUserNo) });
        }

        /// <summary>
        /// 打开会议编辑页面
        /// </summary>
        /// <param name="userItems">参会人员树化数据列表</param>
        public static void ScheduleMeeting(IEnumerable<PropertyNodeItem> userItems)
        {
            // The participants must be set on the model before the window is built, because the
            // model becomes the window's DataContext when it opens.
            MeetingScheduleViewModel model = new MeetingScheduleViewModel();
            model.InitParticipant(userItems);

            OpenMeetingScheduleView(model);
        }

        /// <summary>
        /// 打开会议编辑页面，参会人为这些第三方用户号（群聊里安排会议）
        /// </summary>
        public static void ScheduleMeeting(IEnumerable<string> thirdUserNos)
        {
            // Each third-party user number is mapped to a tree item, and numbers that resolve to
            // null are dropped. For example, ["a","b"] with "b" unknown yields one participant.
            // The list is a List<PropertyNodeItem>, so overload resolution picks the tree-item
            // overload, not this string one.
            ScheduleMeeting(thirdUserNos.Select(OrganizationDataProxy.GetThirdUser).Where(m => m != null).ToList());
        }

        /// <summary>
        /// 打开会议编辑页面，并完成数据的预生成
        /// </summary>
        /// <param name="model">会议室Model</param>
        /// <param name="date">预定的会议时间</param>
        public static void ScheduleMeeting(this MeetingRoomModel model, DateTime? date = null)
        {
            // The room and the optional date are applied first. The current user is then added as
            // the only participant, so a booking made from a room always starts with its booker.
            MeetingScheduleViewModel viewModel = new MeetingScheduleViewModel();
            viewModel.InitMeetingRoom(model, date);

            viewModel.InitParticipant(new[] { OrganizationDataProxy.GetUserNodeItem(UserProxy.Instance.CurrentUserNo) });

            OpenMeetingScheduleView(viewModel);
        }

        /// <summary>
        /// 打开会议副本编辑页面
        /// </summary>
        /// <param name="meetingInfo">用来拷贝的会议</param>
        public static void CopyMeeting(this MeetingInfo meetingInfo)
        {
            // The copy view model is passed where a MeetingScheduleViewModel is expected, so it
            // reuses the same schedule window.
            OpenMeetingScheduleView(
                new MeetingCopyScheduleViewModel(meetingInfo)
                );
        }

        /// <summary>
        /// 打开会议编辑页面
        /// </summary>
        /// <param name="meetingInfo">待编辑的会议</param>
        public static void EditMeeting(this MeetingInfo meetingInfo)
        {
            // Editing uses the same schedule window, with a view model built from the existing
            // meeting.
            OpenMeetingScheduleView(
                new MeetingEditViewModel(meetingInfo)
                );
        }

        /// <summary>
        /// 打开会议安排页面
        /// </summary>
        /// <param name="model">会议安排页面的ViewModel</param>
        private static void OpenMeetingScheduleView(MeetingScheduleViewModel model)
        {
            // No reference to the window is kept, so each call opens a separate, non-modal
            // schedule window, and several can be open at once.
            MeetingScheduleView view = new MeetingScheduleView()
            {
                DataContext = model,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                ShowActivated = true
            };
            view.Show();
        }
        #endregion

        #region 会议室预定
        public static PropertyNodeItem GetSelfItem()
        {
            // Resolves the current user by ThirdUserNo through GetThirdUser. ScheduleMeeting()
            // instead uses CurrentUserNo through GetUserNodeItem.
            return OrganizationDataProxy.GetThirdUser(UserProxy.Instance.ThirdUserNo);
        }

        /// <summary>
        /// 打开查找会议室页面
        /// </summary>
        /// <param name="startTime">会议开始时间</param>
        /// <param name="endTime">会议结束时间</param>
        /// <param name="customRooms">其他自定义会议室信息</param>
        /// <returns>0:是否点击确定;1:如果点确定,返回选择了的会议室</returns>
        public static KeyValuePair<bool, IEnumerable<MeetingRoomModel>> OpenSelectMeetingRoom(DateTime startTime, DateTime endTime, IEnumerable<MeetingRoomInfoBase> customRooms, IEnumerable<MeetingRoomModel> curRooms)
        {
            // The current rooms are handed to the selector so that it can start from the existing
            // choice. The custom rooms are added as extra candidates.
            SelectMeetingRoomViewModel model = new SelectMeetingRoomViewModel(startTime, endTime, curRooms);
            model.SetSpareItems(customRooms);

            SelectMeetingRoomView view = new SelectMeetingRoomView()
            {
                DataContext = model,
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
            };
            // ShowDialog blocks until the selector closes, and only after that is the confirm flag
            // read.
            view.ShowDialog();

            // If the user cancels, the result is (false, null), so callers must check Key before
            // using Value. If the user confirms, the result is (true, the rooms the model
            // reports).
            if (!model.GetIsConfirm())
            {
                return new KeyValuePair<bool, IEnumerable<MeetingRoomModel>>(false, null);
            }

            return new KeyValuePair<bool, IEnumerable<MeetingRoomModel>>(true, model.GetRoomModels());
        }
        #endregion

        #region 打开会议设置界面
        /// <summary>
        /// Holds the one open settings window, or null when none is open.
        /// </summary>
        private static SelfMeetingView _selfMeetingView = null;
        /// <summary>
        /// 打开会议设置界面
        /// </summary>
        public static void OpenSelfMeeting()
        {
            // At most one settings window exists. A second call only brings the open window to the
            // front.
            if (_selfMeetingView == null)
            {
                _selfMeetingView = new SelfMeetingView()
                {
                    DataContext = new SelfMeeting.SelfMeetingViewModel(),
                    WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                };
                // Clearing the field on Closed lets the next call build a fresh window instead of
                // activating a closed one.
                _selfMeetingView.Closed += (sender, args) =>
                {
                    _selfMeetingView = null;
                };
                _selfMeetingView.Show();
            }
            else
            {
                _selfMeetingView.Activate();
            }
        }
        #endregion

        #region 打开空会议室查询页面
        private static FreeMeetingRoomView _freeMeetingView = null;
        /// <summary>
        /// 打开空会议室查询页面
        /// </summary>
        public static void OpenFreeMeetingRoom()
        {
            // The current field, a factory and a reset callback are given to OpenOnlyOneWindow,
            // and its result is stored back. The callback sets the field to null, so a later call
            // can build a new window.
            _freeMeetingView = CommonWindowBase.OpenOnlyOneWindow<FreeMeetingRoomView>(_freeMeetingView,
                    () => new FreeMeetingRoomView()
                    {
                        DataContext = new FreeMeetingRoomViewModel(),
                        WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                    },
                    () => { _freeMeetingView = null; });
        }
        #endregion

        #region 进入视频会议
        /// <summary>
        /// 视频会议窗体
        /// </summary>
        static VideoMeetingView liveMainWin = null;

        /// <summary>
        /// 进入视频会议
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <param name="isStartMeeting">是否是开始会议</param>
        public static bool EnterMeeting(string meetingId, bool isStartMeeting = false)
        {
            // The reference alone is not trusted. If the window no longer appears in
            // Application.Current.Windows, a new one is built even when the field was never
            // cleared.
            if (liveMainWin is null || !System.Windows.Application.Current.Windows.Cast<System.Windows.Window>().Any(m => m == liveMainWin))
            {
                liveMainWin = new VideoMeetingView();
                liveMainWin.DataContext = new VideoMeetingVModel(meetingId, isStartMeeting);
                liveMainWin.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
                // Clearing the field on Closed lets a later call for any meeting open a new video
                // window.
                liveMainWin.Closed += (sender, args) => { liveMainWin = null; };
                liveMainWin.Show();
            }
            else
            {
                // Only one video meeting can be open at a time. If the open window shows meeting
                // "A" and "B" is requested, the user is warned, "A" is brought forward and false
                // is returned. Requesting "A" again just activates it and returns true.
                if ((liveMainWin.DataContext as VideoMeetingVModel)?.MeetingId != meetingId)
                {
                    DialogHelper.ShowDialog(null, "您当前已经进入了一个视频会议，请先关闭再进入！", "提示", null);
                    liveMainWin.Activate();
                    return false;
                }
                liveMainWin.Activate();
            }

            return true;
        }

        public static bool EnterMeeting<T>(this T meetingModel, bool isStartMeeting = false) where T : WelriLix.PlainObject.Common.IGetId
        {
           // Calls the id-based overload with the model's own id.
           return EnterMeeting(meetingModel.GetId(), isStartMeeting);
        }

        /// <summary>
        /// 发送开始会议的通知
        /// </summary>
        /// <param name="meetingId"></param>
        public static void ReceiveStartMeeting(string meetingId)
        {
            // This fast check on the caller's thread skips the dispatch when no video window
            // exists.
            if (liveMainWin == null)
            {
                return;
            }
            // BeginInvoke queues the work on the UI thread and returns at once. The window may
            // close before the work runs, so the check is repeated inside.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // Only a window showing this same meeting is told that the meeting started. A
                // window showing another meeting is left alone.
                if (liveMainWin?.DataContext is VideoMeetingVModel model && model.MeetingId == meetingId)
                {
                    model.ReceiveStartMeeting();
                }
            }));
        }

        #endregion

        #region 打开会议详情
        /// <summary>
        /// 打开的会议详情界面
        /// </summary>
        static Dictionary<string, MeetingDetailsView> detailDict = new Dictionary<string, MeetingDetailsView>();
        /// <summary>
        /// 打开会议详情界面
        /// </summary>
        /// <param name="meetingModel">会议</param>
        public static void ShowMeetingDetail<T>(this T meetingModel) where T : WelriLix.PlainObject.Common.IGetId
        {
            // Calls the id-based overload with the model's id.
            ShowMeetingDetail(meetingModel.GetId());
        }

        /// <summary>
        /// 打开会议详情界面
        /// </summary>
        /// <param name="meetingId">会议Id</param>
        public static void ShowMeetingDetail(string meetingId)
        {
            // Asking again for a meeting that is already shown closes its old window and opens a
            // fresh one, so the details are reloaded.
            if (detailDict.ContainsKey(meetingId))
            {
                detailDict[meetingId].Close();
            }
            MeetingDetailsViewModel detailsViewModel = new MeetingDetailsViewModel(meetingId);
            MeetingDetailsView detailsView = new MeetingDetailsView();
            detailsView.DataContext = detailsViewModel;
            detailsView.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            // Each window removes its own meeting key when it closes.
            detailsView.Closed += (object sender, EventArgs args) => { detailDict.Remove(meetingId); };
            detailsView.Show();
            detailsView.Activate();
            // The new window is stored after the old one has been closed. The old window's Closed
            // handler removes the key, so storing the new window earlier would let that handler
            // drop it.
            detailDict[meetingId] = detailsView;
        }

        #endregion

        public static MeetingInfoModel CreateMeetingModel(IMeetingInfoOperate<MeetingInfoModel> opearte, MeetingInfo showInfo)
        {
            return new MeetingInfoModel(opearte, showInfo);
        }

        /// <summary>
        /// 枚举转成集合
        /// </summary>
        public static void CtorEnumList<T>(System.Collections.ObjectModel.ObservableCollection<T> items) where T : struct
        {
            // The collection is cleared first, so calling this again leaves each enum value
            // exactly once, in the order EnumEx.GetValues returns them.
            items.Clear();
            foreach (var item in EnumEx.GetValues<T>())
            {
                items.Add(item);
            }
        }

        #region 会议冲突检查
        /// <summary>
        /// 会议冲突检查
        /// </summary>
        /// <param name="startDate">会议开始时间</param>
        /// <param name="endDate">会议结束时间</param>
        /// <param name="dictUser">用户队列（添加和下载同时）</param>
        /// <param name="dictRoom">会议室队列（添加和下载同时）</param>
        public static void ConflictCheck(DateTime startDate, DateTime endDate, IEnumerable<ItemModel> dictUser, IEnumerable<ItemModel> dictRoom, string ignoreMeetingId)
        {

            // A reversed range returns at once, and no item status changes.
            if (startDate > endDate)
            {
                return;
            }

            // Null inputs become empty lists. The copies are then changed during the check, so the
            // caller's sequences are not altered.
            var users = dictUser != null ? dictUser.ToList() : null;
            if (users == null) users = new List<ItemModel>();
            var rooms = dictRoom != null ? dictRoom.ToList() : null;
            if (rooms == null) rooms = new List<ItemModel>();
            // Items with empty ids are skipped. User ids are converted with
            // UserProxy.GetThirdUserNo, and conflict results are later matched against these
            // converted keys.
            List<KeyValuePair<string, ItemModel>> userIds = (from user in users
                                                             let id = user.GetId()
                                                             where !string.IsNullOrEmpty(id)
                                                             select new KeyValuePair<string, ItemModel>(UserProxy.GetThirdUserNo(id), user)).ToList();

            var roomIds = (from room in rooms
                           let id = room.GetId()
                           where !string.IsNullOrEmpty(id)
                           select new KeyValuePair<string, ItemModel>(id, room)).ToList();

            // With no usable user or room ids there is nothing to query, and no status is reset.
            if (!userIds.Any() && !roomIds.Any())
            {
                return;
            }

            // The service call and every SetStatus call run on a worker thread, not on the UI
            // thread.
            Task.Factory.StartNew(() =>
            {
                // Duplicate ids are removed, so two items with the same id are queried once. Both
                // items still receive the result.
                var conflictResult = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MeetingService>()
                    .GetConflictInfo(
                    startDate,
                    endDate,
                    userIds.Select(m => m.Key).Distinct(),
                    roomIds.Select(m => m.Key).Distinct(),
                    ignoreMeetingId);

                // A non-zero status or a null result ends the check without touching any status,
                // so earlier marks remain.
                if (conflictResult.Status != 0 || conflictResult.Result == null) return;

                var infos = conflictResult.Result;
                if (infos == null) return;

                //分块重置状态
                foreach (var item in (from info in infos
                                      let conflictGroup = $"{info.ConflictType}_{info.ConflictId}"
                                      select new { conflictGroup, info }).
                                      GroupBy(a => a.conflictGroup, a => a.info).
                                      Select(g =>
                    new { ConflictId = g.First().ConflictId, ConflictType = g.First().ConflictType, Items = g.AsEnumerable() }))
                {
                    // Conflicts were grouped by type and id. For example, two Room entries with
                    // ConflictId "R1" form one group, and both entries are passed to every room
                    // item whose key is "R1". Groups without a type, or with a type other than
                    // Room or User, are ignored.
                    if (item.ConflictType.HasValue)
                    {
                        switch (item.ConflictType.Value)
                        {
                            case MeetingParamType.Room:
                                //会议室
                                {
                                    // The ToList snapshot allows removal from roomIds while
                                    // looping. Removing the item from rooms keeps it out of the
                                    // reset loop below.
                                    foreach (var room in roomIds.Where(room => room.Key == item.ConflictId).ToList())
                                    {
                                        roomIds.Remove(room);
                                        rooms.Remove(room.Value);
                                        room.Value.SetStatus(false, item.Items);
                                    }
                                }
                                break;

                            case MeetingParamType.User:
                                //用户
                                {
                                    // Matches on the converted third-party user number, removes
                                    // the user from the reset list and marks the user as
                                    // conflicted with the grouped details.
                                    foreach (var user in userIds.Where(user => user.Key == item.ConflictId).ToList())
                                    {
                                        userIds.Remove(user);
                                        users.Remove(user.Value);
                                        user.Value.SetStatus(false, item.Items);
                                    }
                                }
                                break;
                        }
                    }
                }

                //重置全部发生变化的
                foreach (var user in users) //用户
                {
                    user.SetStatus(true, null);
                }
                foreach (var room in rooms) //会议室
                {
                    room.SetStatus(true, null);
                }
            }).ContinueWith((task) =>
            {
                // An exception thrown in the task is only logged here. It does not reach the
                // caller, and item statuses may be left partly updated.
                if (task.IsFaulted)
                {
                    LogHelper.WriteLog("打开会议详情异常", task.Exception);
                }
            });
        }
        #endregion

        public static bool GetIsConflict(this SelectMeetingRoomInfo info)
        {
            // A null info or any HasConflict value other than 1 counts as no conflict.
            return info != null && info.HasConflict == 1;
        }

        public static MeetingRoomInfo ConvertRoomInfo(this MeetingRoomInfoBase info)
        {
            // Only the id, name and area are copied into the new MeetingRoomInfo.
            return new MeetingRoomInfo()
            {
                RoomId = info.RoomId,
                RoomName = info.RoomName,
                AreaName = info.AreaName,
            };
        }

        public static bool GetIsCreateTask(this MeetingInfoBase meetingInfo)
        {
            // A null meeting, or a flag that is not true, gives false.
            return meetingInfo?.IsCreatTask == true;
        }

        #endregion

        #region 会议开始结束的通知

        public static void LoginCompletedLoadMeeting()
        {
        }

        public static void ShowMeetingFloatInfo(string meetingId, string subject, string content, MeetingStatus status,
            bool isStartMeeting)
        {
            // The whole float update runs through DispatcherHelper.Invoke, because the window is
            // created and shown there.
            DispatcherHelper.Invoke(() =>
            {
                // A single float window is reused, so notices for different meetings collect in
                // one view model instead of stacking windows.
                var view = CreateMeetingFloatView(out MeetingFloatViewModel model);
                model.ShowMeetingFloatInfo(meetingId, subject, content, status, isStartMeeting);
                view.Show();
            });
        }

        private static MeetingFloatView _meetingFloatView;

        /// <summary>
        /// The model comes back through the out parameter. It is either newly created or taken from
        /// the existing window's DataContext.
        /// </summary>
        private static MeetingFloatView CreateMeetingFloatView(out MeetingFloatViewModel model)
        {
            if (_meetingFloatView == null)
            {
                model = new MeetingFloatViewModel();
                _meetingFloatView = new MeetingFloatView()
                {
                    DataContext = model,
                    Topmost = true
                };

                // Clearing the field on Closed makes the next notice build a new window and a new
                // model.
                _meetingFloatView.Closed += (sender, args) => { _meetingFloatView = null; };

                // When the model reports that no items remain, the window closes itself. The null
                // check covers a window that was already closed.
                model.ItemsEmptyed += () =>
                {
                    if (_meetingFloatView == null) return;
                    _meetingFloatView.Close();
                };
            }
            else
            {
                model = _meetingFloatView.DataContext as MeetingFloatViewModel;
            }

            return _meetingFloatView;
        }

        public static void RegistMeetingFloatView()
        {
            // Registers a factory in SimpleIoc that creates float windows owned by the
            // application's main window.
            SimpleIoc.Default.Register(() => new MeetingFloatView { Owner = System.Windows.Application.Current.MainWindow });
        }
        #endregion

        #region 中央会议
        /// <summary>
        /// 创建中央会议
        /// </summary>
        /// <param name="meetingInfo"></param>
        public static void CreateCenterMeeting(MeetingInfoBase meetingInfo)
        {
            // The company name is taken from the XMPP server's company info and sent with the
            // meeting id, subject and room number.
            CenterHelper.CreateMeeting(meetingInfo.MeetingId, meetingInfo.Subject,
                XMPPServerProxy.Instance.CompanyCodeInfo.CompanyName, meetingInfo.RoomNo);
        }

        /// <summary>
        /// 开始会议
        /// </summary>
        /// <param name="meetingId"></param>
        public static void StartCenterMeeting(string meetingId)
        {
            CenterHelper.StartMeeting(meetingId);
        }
        /// <summary>
        /// 结束会议
        /// </summary>
        /// <param name="meetingId"></param>
        public static void StopCenterMeeting(string meetingId)
        {
            CenterHelper.StopMeeting(meetingId);
        }

        /// <summary>
        /// 获取视频会议的App信息
        /// </summary>
        /// <returns></returns>
        public static AppInfo GetVideoAppInfo()
        {
            return CenterHelper.GetAppInfo(UserProxy.Instance.CurrentUserNo);
        }
        /// <summary>
        /// 获取视频会议的签名
        /// </summary>
        /// <returns></returns>
        public static string GetVideoSign()
        {
            return CenterHelper.GetSign(UserProxy.Instance.CurrentUserNo);
        }

        /// <summary>
        /// 注册中会的用户,只能运行一次，否则会提示用户已存在
        /// </summary>
        /// <returns></returns>
        public static bool RegistCenterUser()
        {
            return CenterHelper.RegistUser(RegisterUser.UserName, RegisterUser.PassWord);
        }

        /// <summary>
        /// 中央会议
        /// </summary>
        public static CenterMeetingHelper CenterHelper
        {
            get
            {
                // Reads CenterMeetingConnection.Helper on every access, so each call uses whatever
                // helper that connection currently holds.
                return CenterMeetingConnection.Helper;
            }
        }
        #endregion

        /// <summary>
        /// 获取是否能安排
        /// </summary>
        /// <returns></returns>
        public static bool GetCanScheduleMeeting()
        {
            // Scheduling is allowed for every user type except students.
            return !CommonDataHelper.UserType.GetIsStudent();
        }

        /// <summary>
        /// 获取会议人员
        /// </summary>
        /// <param name="meetingId"></param>
        /// <returns></returns>
        public static IEnumerable<MeetingMemberInfo> GetMeetingMembers(this string meetingId)
        {
            // The method is lazy: no request is sent until the result is enumerated, and each new
            // enumeration fetches again from page 0. Pages hold up to 2000 members.
            var service = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MeetingService>();
            int pageIndex = 0;
            while (true)
            {
                var res = service.GetMeetingMembers(meetingId, pageIndex++, 2000);
                // On a failed page, the members already yielded stay with the caller, and the
                // sequence simply ends after a log entry.
                if (res == null || res.Status != 0)
                {
                    LogHelper.Info("获取会议人员失败");
                    yield break;
                }
                var page = res.Result;
                if (page?.Content?.Any() == true)
                {
                    foreach (var user in page.Content)
                    {
                        yield return user;
                    }
                }
                // pageIndex has already been incremented. For example, with TotalPages 3, pages 0,
                // 1 and 2 are fetched and the loop stops after the third. An empty page inside the
                // range does not stop the loop.
                if (page == null || pageIndex >= page.TotalPages)
                    break;
            }
        }

        #region 打开会议拓展方法

        public static PropertyNodeItem CreateNodeItem(this MeetingMemberInfo member)
        {
            // The member's third-party id is converted back to an internal user number before the
            // tree item is built.
            PropertyNodeItem member_Item = OrganDataHelper.CreateItem(new User
            {
                UserNo = UserProxy.GetUserNoFromThirdNo(member.GetId()),
                UserName = member.GetName(),
                Gender = member.Gender
            });
            return member_Item;
        }

        public static void ShowSignDetailView(this MeetingDetailsViewModel meetingModel)
        {
            // A new, non-modal sign-in detail window is opened on each call. Its view model is
            // built from the given details model.
            MeetingSignDetailView meetingSignDetailView = new MeetingSignDetailView()
            {
                DataContext = new MeetingSignDetailViewModel(meetingModel),
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen,
                ShowActivated = true
            };
            meetingSignDetailView.Show();
        }

        /// <summary>
        /// 获取签到人员信息
        /// </summary>
        /// <param name="meetingId">会议ID</param>
        /// <returns></returns>
        public static IEnumerable<SignInUserInfo> GetSignUsers(this string meetingId)
        {
            // Sign-in users are paged the same way as members, up to 2000 per page, starting at
            // page 0, and fetched lazily on each enumeration.
            var service = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<MeetingService>();
            int pageIndex = 0;
            while (true)
            {
                // Pauses 10 ms before each page request, blocking the thread that is enumerating.
                System.Threading.Thread.Sleep(10);
                var res = service.GetSignUsers(meetingId, pageIndex++, 2000);
                if (res == null || res.Status != 0)
                {
                    LogHelper.Info("获取会议人员失败");
                    yield break;
                }
                var page = res.Result;
                if (page?.Content?.Any() == true)
                {
                    foreach (var user in page.Content)
                    {
                        yield return user;
                    }
                }
                // Stops after the last page reported by TotalPages, or when a page comes back
                // null.
                if (page == null || pageIndex >= page.TotalPages)
                    break;
            }
        }

        #endregion
    }
    #endregion
}
