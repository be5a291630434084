/*
 * Keeps an in-memory table of presence per user and per device resource, and merges each user's
 * resources into a single State for the UI. Changes arrive one at a time through SetUserStatus and
 * SetCurUserStatus, or as a full reply through LoadUserStatus. Single changes end in
 * NoticeUserStatus, which recomputes the merged State on a background task and passes it to the
 * facade, the MvvmLight messenger and the local stores. Users whose presence is unknown are kept
 * in a static list that a background loop asks the server about once a minute. That loop blocks up
 * to 20 seconds per query and stops once more than two replies have come back empty, until
 * AddUnkownStatusUser restarts it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriLix.PlainObject.XMPP.Json.User.UserStatus;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.Common;
using WelriLix.facd;
using WelriLix.PlainObject.Enum;
using WelriLix.Common.Receive;
using System.Threading ;
using System.Threading.Tasks;
using WelriLix.Common.Login;
using WelriLix.mvc.proxys.GroupDir;
using GalaSoft.MvvmLight.Messaging;

namespace WelriLix.proxys
{
    public class UserStatusProxy
    {
        /// <summary>
        /// Read on every access, so it follows UserProxy's current user number rather than a value
        /// captured at construction.
        /// </summary>
        string _strCurrentUserName { get { return UserProxy.Instance.CurrentUserNo; } }
        /// <summary>
        /// Notification name under which NoticeUserStatus sends the merged State through the
        /// facade.
        /// </summary>
        public const string USER_STATUS_CHANGE = "_userStatusChange";
        public const string ME_STATUS_CHANGE = "_meStatusChange";
        private UserStatusProxy() { }
        private static UserStatusProxy instance;
        /// <summary>
        /// Registers the new object as the shared instance, replacing any object Instance created
        /// earlier.
        /// </summary>
        public UserStatusProxy(string currentUser)
        {
            UserStatusProxy.instance = this;
        }
        /// <summary>
        /// One entry per user number, each holding a state per device resource; LoadUserStatus
        /// swaps in a whole new list, while the other methods add entries or edit them in place.
        /// </summary>
        List<UserStatusResource> lstStatus = new List<UserStatusResource>();
        /// <summary>
        /// UserStatusProxy实例
        /// </summary>
        public static UserStatusProxy Instance
        {
            get
            {
                // Falls back to the private constructor when no object has been registered by the
                // public one.
                if (instance == null)
                {
                    instance = new UserStatusProxy();
                }
                return instance;
            }
        }
        /// <summary>
        /// Pause in milliseconds between polling rounds of GetUnkownUserStatus, i.e. 60 seconds.
        /// </summary>
        private int DelayTime = 60000;
        /// <summary>
        /// Counts empty server replies in LoadUnKownUserStatus; polling stops once it exceeds 2,
        /// and it is reset only when a reply leaves some requested users unanswered.
        /// </summary>
        private int GetStatusFailedCount;
        /// <summary>
        /// Keeps the polling loop running; it starts true, LoadUnKownUserStatus clears it and
        /// AddUnkownStatusUser sets it again while starting a new loop.
        /// </summary>
        private static bool IsGetStatusWork = true;
        /// <summary>
        /// 未知用户列表
        /// </summary>
        private static List<string> lstUnkownStatusUser = new List<string>();

        /// <summary>
        /// 添加未知用户到到列表
        /// </summary>
        /// <param name="userNo"></param>
        public static void AddUnkownStatusUser(string userNo)
        {
            if (UserStatusProxy.lstUnkownStatusUser == null)
            {
                UserStatusProxy.lstUnkownStatusUser = new List<string>();
            }
            // A null or empty user number means forget every unknown user rather than add one.
            if (string.IsNullOrEmpty(userNo))
            {
                UserStatusProxy.lstUnkownStatusUser.Clear();
            }
            else
            {
                if (!UserStatusProxy.lstUnkownStatusUser.Contains(userNo))
                {
                    WelriLix.Common.LogHelper.SaveLogInfo(UserStatusProxy.lstUnkownStatusUser.GetType(), "UserPxy,Unknown用户->" + userNo);
                    UserStatusProxy.lstUnkownStatusUser.Add(userNo);
                }
                // Restarts polling only after it was switched off; while the flag is still true
                // the running loop sees the new user on its next round.
                if (!UserStatusProxy.IsGetStatusWork && UserStatusProxy.Instance != null)
                {
                    UserStatusProxy.IsGetStatusWork = true;
                    UserStatusProxy.Instance.GetUnkownUserStatus();
                }
            }
        }

        /// <summary>
        /// 60s获取一次未知用户的状态 
        /// </summary>
        public void GetUnkownUserStatus()
        {
            // Runs on a pool thread so the 5 second start delay, the 60 second sleeps and the
            // blocking server query never hold up the caller; each call starts its own loop, all
            // sharing the static flag.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(5000);
                while (IsGetStatusWork)
                {
                    try
                    {
                        if (UserStatusProxy.lstUnkownStatusUser != null)
                        {
                            // Works on a copy, so LoadUnKownUserStatus can remove answered users
                            // from it without changing the shared static list.
                            List<string> lstUser = UserStatusProxy.lstUnkownStatusUser.ToList();
                            // No query while the current user counts as Offline, which includes
                            // having no entry at all, since GetUserStatus reports unknown users as
                            // Offline.
                            if (lstUser.Count > 0 && CurrentUserStatus().UserState != UserState.Offline)
                            {
                                JsonUserStatus json = UserStatusProxy.GetUserStatus(lstUser.ToArray());
                                LoadUnKownUserStatus(json, lstUser);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are logged and the loop carries on after the usual delay.
                        LogHelper.WriteLog(GetType(), "获取未知用户状态异常:" + e);
                    }
                    Thread.Sleep(DelayTime);
                }
            });
        }
        /// <summary>
        /// 判断是否下线
        /// </summary>
        /// <returns></returns>
        public bool GetIsOffline()
        {
            return GetIsOffline(this.CurrentUserStatus());
        }
        public bool GetIsOffline(string userNo)
        {
            State status = GetUserStatus(userNo);
            return GetIsOffline(status);
        }
        private bool GetIsOffline(State state)
        {
            // Hidden counts as offline here, so an invisible user reads the same as one who is
            // gone.
            if (state == null || state.UserState == UserState.Offline || state.UserState == UserState.Hidden)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 当前登录用户的状态
        /// </summary>
        /// <returns></returns>
        public State CurrentUserStatus()
        {
            return GetUserStatus(_strCurrentUserName);
        }
        /// <summary>
        ///  获取上一个用户设置的状态(除隐身状态)
        /// </summary>
        public UserState PreviousStatus;
        /// <summary>
        /// PreviousStatus keeps the last non-Offline state that differed from the current one, e.g.
        /// switching from Online to Leaveing records Leaveing, while choosing Offline leaves it
        /// unchanged; Offline goes through SetSelfOffline and any other state is applied to the
        /// Msg_PC resource.
        /// </summary>
        public void SetCurUserStatus(UserState status)
        {
            State curStatus = CurrentUserStatus();
            if (status != UserState.Offline)
            {
                if (status != curStatus.UserState)
                {
                    PreviousStatus = status;
                }
            }
            if (status == UserState.Offline)
            {
                SetSelfOffline();
            }
            else
            {
                SetUserStatus(_strCurrentUserName, status, "Msg_PC");

            }
        }
        /// <summary>
        /// 设置自己所有设备离线
        /// </summary>
        private void SetSelfOffline()
        {
            // A null resource makes SetUserStatusOnly set every resource of an entry to Offline,
            // and this loop passes every entry in the table; afterwards one notification is sent
            // for the current user.
            foreach (UserStatusResource status in lstStatus.ToList())
            {
                SetUserStatusOnly(status, status.UserNo, UserState.Offline, null);
            }
            NoticeUserStatus(UserProxy.Instance.CurrentUserNo);
        }

        /// <summary>
        /// 设置某台设备状态
        /// </summary>
        /// <param name="stuts"></param>
        /// <param name="userNo"></param>
        /// <param name="state"></param>
        /// <param name="resource"></param>
        private void SetUserStatusOnly(UserStatusResource stuts, string userNo, UserState state, string resource)
        {
            if (stuts == null)
            {
                stuts = new UserStatusResource();
                stuts.UserNo = userNo;
                lstStatus.Add(stuts);
                stuts.LstResources = new List<WelriLix.PlainObject.XMPP.Json.User.UserStatus.StatusResource>();
                stuts.LstResources.Add(new WelriLix.PlainObject.XMPP.Json.User.UserStatus.StatusResource() { Resource = resource, UserState = state });
            }
            //加入状态前有可能还没有LstResources,此时直接new
            if (stuts.LstResources == null) 
            {
                stuts.LstResources = new List<WelriLix.PlainObject.XMPP.Json.User.UserStatus.StatusResource>();
            }
            if (resource == null)
            {
                foreach (StatusResource sp in stuts.LstResources) 
                {
                    sp.UserState = UserState.Offline;
                }
            }
            else
            {
                // Resource names match exactly here, while GetUserStatus compares the PC name
                // ignoring case.
                StatusResource sr = stuts.LstResources.FirstOrDefault(m => m.Resource == resource);
                if (sr == null)
                {
                    sr = new StatusResource();
                    sr.Resource = resource;
                    sr.UserState = state;
                    stuts.LstResources.Add(sr);
                }
                else 
                {
                    sr.UserState = state;
                }
            }
        }

        public void SetUserStatus(string userNo, UserState status, string resource)
        {
            // Null when the user has no entry yet, in which case SetUserStatusOnly creates one.
            UserStatusResource stuts = lstStatus.FirstOrDefault(m => m.UserNo == userNo); ;
            SetUserStatusOnly(stuts,userNo, status, resource);
            //如果是本人登录的但是资源不是PC端的话，那么略过，不再通知UI刷新，这种情况就是自己的除PC外的设备改变状态，这种情况不再通知客户端处理。
            //答曰：因为你改变的除PC外的状态是没有意义的，因为对于每个用户来说，除pc端以外的任何资源都不能操作任何业务，所以略过。
            if (userNo == UserProxy.Instance.CurrentUserNo && resource != "Msg_PC")
            {
                return;
            }
            NoticeUserStatus(userNo);
        }

        public void NoticeUserStatus(string userNo)
        {
            // The State is computed inside the task, so it reflects the table when the task runs
            // rather than when this was called, and the receivers get it on a pool thread.
            Task.Factory.StartNew(() =>
            {
                //通知UI界面改变状态
                State status = GetUserStatus(userNo);
                AppFacde.GetInstance().SendNotification(USER_STATUS_CHANGE, status);
                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send<State>(status, MessengerTokenEnum.UserStatusChanged);
                OrganDataHelper.UpdateUserStatus(status);//更新本地数据库中用户状态
                GroupFactory.UpdateUserStatus(status);

            });
        }


        /// <summary>
        /// 取某个用户的状态
        /// </summary>
        /// <param name="usNo"></param>
        /// <returns></returns>
        public State GetUserStatus(string usNo)
        {
            // Returned whenever nothing is known about the user, so this overload never returns
            // null.
            State notExistState = new State() { UserState = UserState.Offline, UserNo = usNo };
            if (lstStatus == null || lstStatus.Count < 1)
            {
                return notExistState;
            }
            List<UserStatusResource> lstForeach = lstStatus.ToList();
            UserStatusResource status = lstForeach.FirstOrDefault(m => m.UserNo == usNo);
            lstForeach.Clear();
            if (status == null) 
            {
                return notExistState;
            }
            UserState pcState = UserState.Offline;
            UserState phoneState = UserState.Offline;
            // A resource named Msg_PC in any letter case sets the PC state; every other resource
            // overwrites the phone state, so with several non-PC resources the last one listed
            // wins.
            if ((status.LstResources) != null && status.LstResources.Count > 0)
            {
                foreach (WelriLix.PlainObject.XMPP.Json.User.UserStatus.StatusResource sr in status.LstResources.ToList()) 
                {
                    if (sr.Resource.ToLower() == "Msg_PC".ToLower())
                    {
                        pcState = sr.UserState;
                    }
                    else 
                    {
                        phoneState = sr.UserState;
                    }
                }
            }
            // For the current user only the PC state decides UserState, e.g. PC Offline with phone
            // Online yields Offline; the phone state is still reported in PhoneState.
            if (usNo == UserProxy.Instance.CurrentUserNo)
            {
                return new State() { UserState = pcState, UserNo = usNo, PcState = pcState, PhoneState = phoneState ,IsPhone =false};
            }
            // For other users, PC Leaveing with phone Online gives Leaveing, PC Offline with phone
            // Online gives Online with IsPhone set, and PC Hidden with phone Online falls through
            // to the last branch and also gives Online with IsPhone set.
            if (pcState == UserState.Offline && phoneState == UserState.Offline)//PC和手机都不存在时认为离线
            {
                return notExistState;
            }
            else if (pcState != UserState.Offline && phoneState == UserState.Offline)//PC状态存在，手机不存在
            {
                return new State() { UserState = pcState, UserNo = usNo, PcState = pcState, PhoneState = phoneState };
            }
            else if (pcState == UserState.Offline && phoneState == UserState.Online)//PC不存在，手机状态为手机在线，这是手机电池模式
            {
                return new State() { UserState = phoneState, UserNo = usNo, IsPhone = true, PcState = pcState, PhoneState = phoneState };

            }
            else if (pcState == UserState.Leaveing || pcState == UserState.Online)//Pc和手机都存在，优先返回PC状态
            {
                return new State() { UserState = pcState, UserNo = usNo, PcState = pcState, PhoneState = phoneState };
            }
            else//Pc和手机都存在，PC离线和隐身 按手机在线处理
            {
                // Also reached when the PC is Offline and the phone reports some state other than
                // Online or Offline, which is then shown as Online from the phone.
                return new State() { UserState = UserState.Online, UserNo = usNo, IsPhone = true, PcState = pcState, PhoneState = phoneState };
            }
        }

        /// <summary>
        /// 从贵节点获取一个或多个用户的状态
        /// </summary>
        public static JsonUserStatus GetUserStatus(params string[] lstUserNo)
        {
            // Turns the asynchronous server request into a blocking call: the callback stores the
            // reply and signals the event while the caller waits.
            JsonUserStatus json = null;
            AutoResetEvent mEvent = new AutoResetEvent(false);
            XMPPServerProxy.Instance.GetUserStatus(arg =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    json = arg.UserState as JsonUserStatus;
                }
                else
                {
                    WelriLix.Common.LogHelper.SaveLogInfo(typeof(UserStatusProxy), "获取到用户状态数据失败或者超时...");
                }
                mEvent.Set();
            }, lstUserNo);
            // Waits at most 20 seconds; on failure or timeout json is still null, and a reply
            // arriving after the wait has ended is not returned to this caller.
            mEvent.WaitOne(20000);
            return json;
        }

        /// <summary>
        /// 加载通知未知用户当前状态
        /// </summary>
        /// <param name="json"></param>
        /// <param name="lstUser"></param>
        public void LoadUnKownUserStatus(JsonUserStatus json, List<string> lstUser)
        {
            // A null reply, which the blocking query returns after a failure or timeout, changes
            // nothing and does not count toward the failure limit.
            if (json == null || lstUser == null || json.LstStatus == null)
            {
                return;
            }
            if (json.LstStatus.Count > 0)
            {
                #region 更新为状态不对的未知用户
                // Server answers are dropped while the current user counts as Offline.
                if (CurrentUserStatus().UserState != UserState.Offline)
                {
                    foreach (var resoure in json.LstStatus.Where(resoure => resoure.LstResources != null && resoure.LstResources.Count > 0))
                    {
                        // Whoever is still in lstUser after this loop got no resources back from
                        // the server.
                        lstUser.Remove(resoure.UserNo);
                        foreach (StatusResource s in resoure.LstResources)
                        {
                            // Converts the server's status value into UserState before the entry
                            // is stored.
                            s.UserState = Common.UserStatus.GetUserStatus(s.UserStatus);
                        }
                        UserStatusResource us = lstStatus.FirstOrDefault(m => m.UserNo == resoure.UserNo);
                        if (us == null)
                        {
                            // The server's own object is stored as the new entry, or its resource
                            // list is handed to the existing entry.
                            lstStatus.Add(resoure);
                        }
                        else
                        {
                            us.LstResources = resoure.LstResources;
                        }
                        State userStatus = GetUserStatus(resoure.UserNo);
                        AppFacde.GetInstance().SendNotification("UnKownUserStatusChange", userStatus);
                        // Puts 50 milliseconds between the per-user notifications.
                        Thread.Sleep(50);
                    }
                }

                #endregion
            }
            else
            {
                // An empty list counts as a failed round; on the third one the flag is cleared and
                // the loop ends after its current 60 second sleep.
                GetStatusFailedCount++;
                if (GetStatusFailedCount > 2)
                {
                    IsGetStatusWork = false;
                }
                return;
            }
            if (lstUser.Count > 0)
            {
                // Unanswered users reset the failure count; their resources are cleared so
                // GetUserStatus reports them Offline, and a notification is still sent for each.
                GetStatusFailedCount = 0;
                foreach (string userNo in lstUser)
                {

                    UserStatusResource userStatus = lstStatus.FirstOrDefault(m => m.UserNo == userNo);
                    if (userStatus != null)
                    {
                        userStatus.LstResources = new List<WelriLix.PlainObject.XMPP.Json.User.UserStatus.StatusResource>();
                    }
                    State status = GetUserStatus(userNo);
                    AppFacde.GetInstance().SendNotification("UnKownUserStatusChange", status);
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// 加载用户状态
        /// </summary>
        /// <param name="json"></param>
        public void LoadUserStatus(JsonUserStatus json)
        {
            if (json == null)
            {
                return;
            }
            if (json.LstStatus == null)
            {
                return;
            }
            // Builds a new table and swaps it in at the end, dropping all earlier entries and any
            // user the reply lists without resources.
            List<UserStatusResource> lstTemp = new List<UserStatusResource>();
            foreach (var resoure in json.LstStatus.Where(resoure => resoure.LstResources != null && resoure.LstResources.Count > 0))
            {
                foreach (StatusResource s in resoure.LstResources)
                {
                    s.UserState = Common.UserStatus.GetUserStatus(s.UserStatus);
                }
                lstTemp.Add(resoure);
            }
            // Ensures an entry for the current user, defaulting to PC Online, so CurrentUserStatus
            // does not read Offline after a load whose reply omits them.
            if (!lstTemp.Exists(m => m.UserNo == _strCurrentUserName))
            {
                UserStatusResource status = new UserStatusResource() { UserNo = _strCurrentUserName, LstResources = new List<WelriLix.PlainObject.XMPP.Json.User.UserStatus.StatusResource>() { new WelriLix.PlainObject.XMPP.Json.User.UserStatus.StatusResource() { Resource = "Msg_PC", UserState = UserState.Online } } };
                lstTemp.Add(status);
            }
            lstStatus = lstTemp;

        }

    }
}
