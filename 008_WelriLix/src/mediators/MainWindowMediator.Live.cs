/*
 * Opens the live meeting windows in response to four messenger tokens: creating a meeting, editing
 * one, choosing participants and entering a meeting room. Creation allows one window at a time and
 * is gated by a rights query to LiveMettingService. Meeting rooms are tracked per meeting id in
 * _openLiveWindows, so a repeated request reactivates the existing room. Each tracked window's
 * Closed event clears its field or entry. None of these paths is reached until
 * RegistLiveMessengers has run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Documents;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.Views;
using WelriLix.Common;
using WelriLix.Common.Common;
using WelriLix.Common.Login;
using WelriLix.mvc;
using WelriLix.mvc.Common;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.mvc.Common.Dialog;
using WelriLix.mvc.proxys;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.mvc.proxys.GroupInfoDir;
using WelriLix.PlainObject.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.Meeting;
using WelriLix.PlainObject.Sqlite;
using WelriLix.PlainObject;
using WelriLix.proxys;
using WelriLix.proxys.vos;
using WelriLix.Service;
using WelriLix.ViewModels;
using WelriLix.Common.Receive;
using WelriLix.core;
using WelriLix.Views.MainDiscuss;
using WelriLix.ViewModels.Common;
using agsXMPP.protocol.client;
using UpdateDetection.Model;
using UpdateDetection;
using WelriLix.mvc.Common.Update;
using agsXMPP;
using WelriLix.Services;
using WelriLix.ViewModels.Live;
using WelriLix.ViewModels.ChatHistory;
using WelriLix.PlainObject.Live;
using WelriLix.Views.Live;
using WelriLix.PlainObject.MessageParam;

namespace WelriLix.mediators
{
    public partial class MainWindowMediator
    {
        private void OpenCreateLiveView(string groupId)
        {
            // The rights query runs before the check for an open window, so it also updates
            // AppInitProxy.Instance.HasCreateMettingRight when the open window is only
            // reactivated.
            bool result = GetHasCreateRight();

            if (_createLiveWindow != null)
            {
                _createLiveWindow.Activate();
                return;
            }
            if (!result)
            {
                ShowMessage("您没有创建直播会议的权限，请联系管理员。");
                return;
            }

            CreateLiveViewModel model = new CreateLiveViewModel(groupId);
            _createLiveWindow = OpenLiveView(model);
            _createLiveWindow.Closed += (sender, args) => _createLiveWindow = null;
        }

        /// <summary>
        /// Returns true only when the service returns a non-null Result whose text is exactly "1".
        /// A null Result returns false and leaves the cached right unchanged.
        /// </summary>
        private bool GetHasCreateRight()
        {
            Json_ResposeResultDefault result = new LiveMettingService().GetMettingRight();
            if (result.Result != null)
            {
                bool resu = result.Result.ToString() == "1";
                AppInitProxy.Instance.HasCreateMettingRight = resu;
                return resu;
            }
            return false;
        }

        private void OpenEditLiveView(Json_OneMettingInfo mettingInfo)
        {
            // Editing has no rights check and no single-window tracking, so each message opens
            // another editor.
            var model = new CreateLiveViewModel(mettingInfo);
            OpenLiveView(model);
        }

        /// <summary>
        /// Shared by create and edit; the caller decides whether to keep the returned window.
        /// </summary>
        private Window OpenLiveView(CreateLiveViewModel model)
        {
            CreateLiveView view = new CreateLiveView();
            view.DataContext = model;
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            view.Show();
            return view;
        }

        private void OpenParticipantSelectView(ParticipantSelectViewModel model)
        {
            ParticipantSelectView view = new ParticipantSelectView();
            view.DataContext = model;
            view.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // A close through the model (confirm, Close) already tells the live editor; a close of
            // the window itself tells it through the model's Close, once, without closing again.
            bool closedByModel = false;
            // Dispatcher.Invoke lets the model close the window from any thread. The flag is set
            // first so the Closed handler below skips its own model.Close.
            model.CloseAction = () => { closedByModel = true; view.Dispatcher.Invoke(view.Close); };
            view.Closed += (sender, args) =>
            {
                if (!closedByModel)
                {
                    model.CloseAction = null;
                    model.Close();
                }
            };
            view.Show();
        }

        private void OpenLiveMainView(LiveMessageParam param)
        {
            // The camera helper receives the parameter before any check, so it is updated even
            // when entry is refused or an open room is only reactivated.
            Common.Common.LiveCommonHelper.CameraHelper.LiveVModel = param;
            string mettingId = param.MettingId;
            if (_openLiveWindows.ContainsKey(mettingId))
            {
                _openLiveWindows[mettingId].Activate();
                return;
            }
            // An already open room is reactivated even while offline; the offline and group checks
            // apply only to new rooms.
            if (UserStatusProxy.Instance.CurrentUserStatus().UserState == UserState.Offline)
            {
                ShowMessage("您当前为离线状态无法进入直播会议室");
                return;
            }
            // A group that GroupFactory no longer knows is reported with the message text for a
            // cancelled meeting.
            if (GroupFactory.GetGroupModel(param.GroupId) == null)
            {
                ShowMessage(ChatProcess2.GetErrorOpenLiveWindowStr(MeetingStatus.Cancel));
                return;
            }
            Json_PersionInOrOutMetting result = new LiveMettingService().PersonInOrOutMetting(param.MettingId, param.GroupId, proxys.UserProxy.Instance.ThirdUserNo, true);
            if (result.Result != null)
            {
                // Entry is refused only when both conditions hold. A reply with IsAllowEnter false
                // but Client equal to LiveClientType.PC still opens the window. Any other
                // client with IsAllowEnter false shows result.Message and stops.
                if (!result.Result.IsAllowEnter && result.Result.Client != LiveClientType.PC)
                {
                    ShowMessage(result.Message);
                    return;
                }
                LiveMainWindow liveMain = new LiveMainWindow();

                // A window that failed to initialize is dropped without a message and never enters
                // the dictionary.
                if (liveMain.IsInitError)
                {
                    return;
                }

                // Removing the entry by meeting id on close keeps the dictionary to rooms that are
                // still open, so a later request for the same meeting builds a new window.
                liveMain.Closed += (sender, args) => _openLiveWindows.Remove(mettingId);
                _openLiveWindows[mettingId] = liveMain;
                LiveMainWindowViewModel model = new LiveMainWindowViewModel(mettingId);
                liveMain.WindowStartupLocation = WindowStartupLocation.CenterScreen;
                liveMain.DataContext = model;
                liveMain.ShowActivated = true;
                liveMain.Show();
            }
            else
            {
                // With no Result, only the service's message is shown and no window opens.
                ShowMessage(result.Message);
            }
        }

        private Window _createLiveWindow;

        partial void RegistLiveMessengers()
        {
            Messenger.Default.Register<string>(this, MessengerTokenEnum.OpenCreateLiveView, OpenCreateLiveView);
            Messenger.Default.Register<Json_OneMettingInfo>(this, MessengerTokenEnum.OpenEditLiveView, OpenEditLiveView);
            Messenger.Default.Register<LiveMessageParam>(this, MessengerTokenEnum.OpenLiveMainView, OpenLiveMainView);
            Messenger.Default.Register<ParticipantSelectViewModel>(this, MessengerTokenEnum.OpenParticipantSelectView, OpenParticipantSelectView);
        }
    }
}
