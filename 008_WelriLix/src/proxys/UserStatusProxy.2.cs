/*
 * Keeps an in-memory table of each user's presence per login resource, where "Msg_PC" is the PC
 * resource and any other resource counts as phone, and folds each entry into a single State.
 * LoadUserStatus replaces the table wholesale, while SetUserStatus and SetCurUserStatus edit
 * entries and then NoticeUserStatus pushes the folded State on a background task to the database
 * helper, the facade notification, the Messenger token and the group factory. Users whose status
 * is unknown are queued through AddUnkownStatusUser and polled by a background loop that asks the
 * server, waiting up to 20 seconds per request and sleeping 60 seconds between rounds. A second
 * class caches user relations fetched from the server and looks them up by user number and a
 * relation type code.
 */
using GalaSoft.MvvmLight.Messaging;
using WelriLix.agsXMPPNet.EventArg;
using System;
using System.Threading;
using System.Threading.Tasks;

using System.Collections.Generic;
using System.Linq;

using WelriLix.PlainObject.XMPP.Json.User.UserStatus;
using WelriLix.Common;
using WelriLix.PlainObject.Enum;
using WelriLix.Common.Login;
using WelriLix.Common.Receive;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.facd;

namespace WelriLix.proxys
{
    public class UserStatusProxy
    {


        #region const

        /// <summary>
        /// 状态变化
        /// </summary>
        public const string USER_STATUS_CHANGE = "_userStatusChange";

        /// <summary>
        /// 自身状态变化
        /// </summary>
        public const string ME_STATUS_CHANGE = "_meStatusChange";


        #endregion const

        #region property fields

        /// <summary>
        /// Set by SetCurUserStatus to the newly chosen status whenever it is not offline and
        /// differs from the current one, so after going offline it still holds the last non-offline
        /// choice.
        /// </summary>
        public WelriLix.PlainObject.Enum.UserState PreviousStatus;

        /// <summary>
        /// Read from UserProxy on every access, so the comparisons below always use whoever is
        /// logged in at that moment.
        /// </summary>
        private string _strCurrentUserName { get { return UserProxy.Instance.CurrentUserNo; } }

        /// <summary>
        /// 获取未知状态用户时的间隔时间
        /// </summary>
        private int DelayTime = 60000;

        /// <summary>
        /// 状态资源集合
        /// </summary>
        private List<UserStatusResource> lstStatus = new List<UserStatusResource>();

        /// <summary>
        /// 操作集合对像
        /// </summary>
        private object _lockObj = new object();

        private UserStatusProxy() { }
        /// <summary>
        /// The argument is ignored; constructing this object replaces the static instance, so later
        /// calls to Instance return it.
        /// </summary>
        public UserStatusProxy(string currentUser)
        {
            instance = this;
        }

        private static UserStatusProxy instance;
        /// <summary>
        /// Lazily creates an instance with the private constructor only if none has been set by the
        /// public constructor.
        /// </summary>
        public static UserStatusProxy Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new UserStatusProxy();
                }
                return instance;
            }
        }
        #endregion property fields


        #region 未知用户状态

        /// <summary>
        /// Starts true, so the first AddUnkownStatusUser call does not start polling; the loop only
        /// restarts there after LoadUnKownUserStatus has cleared this flag.
        /// </summary>
        private static bool IsGetStatusWork = true;

        // 存放用户状态未知的集合..
        private static List<string> lstUnkownStatusUser = new List<string>();

        /// <summary>
        /// 未知状态用户计数器...
        /// </summary>
        private int GetStatusFailedCount = 0;

        /// <summary>
        /// 添加未知状态用户
        /// </summary>
        /// <param name="userNo"></param>
        public static void AddUnkownStatusUser(string userNo)
        {
            if (lstUnkownStatusUser == null)
            {
                lstUnkownStatusUser = new List<string>();
            }
            // A null or empty user number acts as a reset and empties the whole queue instead of
            // adding anything.
            if (string.IsNullOrEmpty(userNo))
            {
                lstUnkownStatusUser.Clear();
                return;
            }

            // The queue holds each user number once, and new entries are logged at debug level.
            if (!lstUnkownStatusUser.Contains(userNo))
            {
                LogHelper.SaveLogInfo(lstUnkownStatusUser.GetType(), "UserPxy,Unknown用户->" + userNo, LogHelper.LogLevel.DEBUG);
                lstUnkownStatusUser.Add(userNo);
            }

            // The flag is set before the loop starts so that later calls made while the restarted
            // loop runs do not start another one.
            if (!IsGetStatusWork && Instance!=null)
            {
                IsGetStatusWork = true;
                Instance.GetUnkownUserStatus();
            }
        }

        /// <summary>
        /// 获取用户状态...
        /// </summary>
        public void GetUnkownUserStatus()
        {
            // Runs on a background task: waits 5 seconds, then repeats the query and sleeps
            // DelayTime (60000 ms) until IsGetStatusWork is cleared. An exception is logged and
            // the loop carries on to the next round.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(5000);
                while (IsGetStatusWork)
                {
                    try
                    {
                        if (lstUnkownStatusUser != null)
                        {
                            //复制一份去读取..
                            List<string> lstRead = lstUnkownStatusUser.ToList();
                            // The server is only asked when something is queued and the current
                            // user is not offline. Nothing is removed from the shared queue here,
                            // because LoadUnKownUserStatus only removes from this copy, so every
                            // queued user is asked for again each round until the queue is reset.
                            if (lstRead.Count > 0 && CurrentUserStatus().UserState != UserState.UserStateEnum_OffLine)
                            {
                                JsonUserStatus status = UserStatusProxy.GetUserStatus(lstRead.ToArray());

                                LoadUnKownUserStatus(status, lstRead);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        LogHelper.WriteLog(this.GetType(), "获取未知用户状态异常:" + ex);
                    }
                    Thread.Sleep(DelayTime);
                }
            });
        }
        #endregion

        #region get curr user status
        /// <summary>
        /// 获取登录用户的状态是否离线..
        /// </summary>
        /// <returns></returns>
        public bool GetIsOffline()
        {
            return GetIsOffline(CurrentUserStatus());
        }
        /// <summary>
        /// 获取指定用户状态是否离线..
        /// </summary>
        public bool GetIsOffline(string userNo)
        {
            return GetIsOffline(this.GetUserStatus(userNo));
        }

        private bool GetIsOffline(State state)
        {
            // Invisible counts as offline here, as does a missing state.
            if (state == null || state.UserState == WelriLix.PlainObject.Enum.UserState.UserStateEnum_OffLine || state.UserState == WelriLix.PlainObject.Enum.UserState.UserStateEnum_Invisible)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// 获取当前登录账户的状态
        /// </summary>
        /// <returns></returns>
        public State CurrentUserStatus()
        {
            return GetUserStatus(_strCurrentUserName);
        }

        /// <summary>
        /// 设置登录账户状态
        /// </summary>
        /// <param name="status"></param>
        public void SetCurUserStatus(WelriLix.PlainObject.Enum.UserState status)
        {
            State oldstate = CurrentUserStatus();
            // Example: current Online, new DoNotDiturb gives PreviousStatus = DoNotDiturb;
            // choosing offline leaves it unchanged.
            if (status != PlainObject.Enum.UserState.UserStateEnum_OffLine && status != oldstate.UserState)
            {
                PreviousStatus = status;
            }

            // Offline does not go through SetUserStatus: it marks every stored resource offline
            // instead.
            if (status == PlainObject.Enum.UserState.UserStateEnum_OffLine)
            {
                SetSelfOffline();
                return;
            }
            // Passing "Msg_PC" lets the update get past the self-update guard in SetUserStatus, so
            // the change is broadcast.
            SetUserStatus(_strCurrentUserName, status, "Msg_PC");
        }
        #endregion

        #region 获取用户状态

        /// <summary>
        /// 把自已设置为离线
        /// </summary>
        private void SetSelfOffline()
        {
            // Works on a snapshot and marks every resource of every user in the table offline, not
            // just the current user's, but only the current user's change is broadcast.
            List<UserStatusResource> lst = lstStatus.ToList();
            foreach (UserStatusResource status in lst)
            {
                SetUserStatusOnly(status, status.UserNo, UserState.UserStateEnum_OffLine, null);
            }
            NoticeUserStatus(UserProxy.Instance.CurrentUserNo);
        }

        /// <summary>
        /// 设置用户状态
        /// </summary>
        private WelriLix.PlainObject.XMPP.Json.User.UserStatus.UserStatusResource SetUserStatusOnly(UserStatusResource stuts, string userNo, PlainObject.Enum.UserState status, string resource)
        {
            // A missing entry is created and added to the table before its resource list is
            // filled. With a null resource, the seeded item has a null Resource and is then set
            // offline by the loop below.
            if (stuts == null)
            {
                stuts = new UserStatusResource();
                stuts.UserNo = userNo;
                this.AddStatus(stuts);
                stuts.LstResources = new List<StatusResource>();
                stuts.LstResources.Add(new StatusResource() { Resource = resource, UserState = status });
            }
            if (stuts.LstResources == null)
            {
                stuts.LstResources = new List<StatusResource>();
            }
            // A null resource ignores the status argument and sets every resource of this user
            // offline.
            if (resource == null)
            {
                foreach (StatusResource sourrce in stuts.LstResources)
                {
                    sourrce.UserState = UserState.UserStateEnum_OffLine;
                }
            }
            else
            {
                // Resource names are matched exactly here, while GetUserStatus compares "Msg_PC"
                // case-insensitively.
                StatusResource resourceItem = stuts.LstResources.FirstOrDefault(m => m.Resource == resource);
                if (resourceItem == null)
                {
                    resourceItem = new StatusResource();
                    resourceItem.Resource = resource;
                    resourceItem.UserState = status;
                    stuts.LstResources.Add(resourceItem);
                }
                else
                {
                    resourceItem.UserState = status;
                }
            }
            return stuts;

        }
        /// <summary>
        /// 设置用户状态
        /// </summary>
        public void SetUserStatus(string userNo, WelriLix.PlainObject.Enum.UserState status, string resource)
        {
            PlainObject.XMPP.Json.User.UserStatus.UserStatusResource stuts = GetStatusResource(userNo);
            stuts = SetUserStatusOnly(stuts, userNo, status, resource);

            // A change to the current user's own non-PC resource is stored but not broadcast.
            if (userNo == UserProxy.Instance.CurrentUserNo && resource != "Msg_PC")
            {
                //避免更新自已的时候别的端设置PC端在线..
                return;
            }

            NoticeUserStatus(stuts);
        }

        private void NoticeUserStatus(UserStatusResource resource)
        {
            NoticeUserStatus(() => this.GetUserStatus(resource));
        }
        /// <summary>
        /// 通知用户状态变化
        /// </summary>
        public void NoticeUserStatus(string userNo)
        {
            NoticeUserStatus(() => this.GetUserStatus(userNo));
        }

        /// <summary>
        /// The State is computed inside the task, when it runs, so it reflects the table at that
        /// moment rather than at the time of the call. Listeners are reached in order: database,
        /// facade notification, Messenger, groups.
        /// </summary>
        private void NoticeUserStatus(Func<State> func)
        {
            Task.Factory.StartNew(() =>
            {
                //更新用户状态到数据库
                State state = func.Invoke();
                OrganDataHelper.UpdateUserStatus(state);

                //通知那些需要通知的地方吧...
                //监听这个来处理聊天窗口里的图片之类的..
                AppFacde.GetInstance().SendNotification(USER_STATUS_CHANGE, state);
                //更新到那些集合里去..
                Messenger.Default.Send<State>(state, PlainObject.Enum.MessengerTokenEnum.UserStatus_Change);
                //更新群里面的用户状态...
                GroupFactory.UpdateUserStatus(state);

            });
        }

        public State GetUserStatus(WelriLix.PlainObject.XMPP.Json.User.UserStatus.UserStatusResource staResource)
        {
            string userNo = staResource.UserNo;
            // Both start offline, so an entry with no resources folds to offline. Every resource
            // other than "Msg_PC" is treated as phone, and if there are several, the last one in
            // the list wins.
            UserState MsgState = UserState.UserStateEnum_OffLine, PhoneState = UserState.UserStateEnum_OffLine;
            if (staResource.LstResources != null && staResource.LstResources.Any())
            {
                foreach (StatusResource item in staResource.LstResources.ToList())
                {
                    if (string.Equals(item.Resource, "Msg_PC", StringComparison.OrdinalIgnoreCase))
                    {
                        MsgState = item.UserState;
                    }
                    else
                    {
                        PhoneState = item.UserState;
                    }
                }
            }

            // The current user's own State uses only the PC state and is never marked as phone.
            if (userNo == UserProxy.Instance.CurrentUserNo)
            {
                return new State() { UserState = MsgState, UserNo = userNo, PcState = MsgState, PhoneState = PhoneState, IsPhone = false };
            }
            //判断状态
            if (MsgState == UserState.UserStateEnum_OffLine && PhoneState == UserState.UserStateEnum_OffLine)
            {
                return GetOffState(userNo);
            }
            // The PC is set and the phone is offline, so the PC state is used as is.
            if (MsgState != UserState.UserStateEnum_OffLine && PhoneState == UserState.UserStateEnum_OffLine)
            {
                return new State() { UserState = MsgState, UserNo = userNo, PcState = MsgState, PhoneState = PhoneState };
            }

            // Only the phone is Online, so the user is shown Online with IsPhone set.
            if (MsgState == UserState.UserStateEnum_OffLine && PhoneState == UserState.UserStateEnum_Online)
            {
                return new State() { UserState = PhoneState, UserNo = userNo, IsPhone = true, PcState = MsgState, PhoneState = PhoneState };
            }
            if (MsgState == UserState.UserStateEnum_DoNotDiturb || MsgState == UserState.UserStateEnum_Online)
            {
                return new State() { UserState = MsgState, UserNo = userNo, PcState = MsgState, PhoneState = PhoneState };
            }
            // Remaining mixes are shown as Online through the phone. Example: PC offline with
            // phone DoNotDiturb, or PC Invisible with phone Online, both end here.
            return new State() { UserState = UserState.UserStateEnum_Online, UserNo = userNo, IsPhone = true, PcState = MsgState, PhoneState = PhoneState };
        }
        /// <summary>
        /// 获取指定用户状态
        /// </summary>
        public State GetUserStatus(string usNo)
        {
            // With an empty table, every user reads as offline without a lookup.
            if (lstStatus == null || lstStatus.Count < 1)
            {
                return GetOffState(usNo);
            }
            UserStatusResource staResource = GetStatusResource(usNo);
            if (staResource == null)
            {
                return GetOffState(usNo);
            }
            return GetUserStatus(staResource);
        }

        /// <summary>
        /// 用户离线状态
        /// </summary>
        private State GetOffState(string userNo)
        {
            return new State()
            {
                UserState = UserState.UserStateEnum_OffLine,
                UserNo = userNo
            };
        }


        #endregion

        #region 获取并加载用户状态...
        /// <summary>
        /// 从服务端获取用户状态
        /// </summary>
        /// <param name="lstUserNo"></param>
        public static JsonUserStatus GetUserStatus(params string[] lstUserNo)
        {
            // Blocks the calling thread until the server callback sets the event or 20000 ms pass.
            // Returns null on an unsuccessful reply or a timeout.
            JsonUserStatus ret = null;
            AutoResetEvent mEvent = new AutoResetEvent(false);
            XMPPServerProxy.Instance.GetUserStatus((arg) =>
            {
                if (arg.Status == PlainObject.Enum.IqReceiveStatus.IqReceiveStatus_Success)
                {
                    ret = arg.UserState as JsonUserStatus;
                }
                else
                {
                    LogHelper.SaveLogInfo(typeof(UserStatusProxy), "获取到用户状态数据失败或者超时...", LogHelper.LogLevel.DEBUG);
                }
                mEvent.Set();

            }, lstUserNo);
            mEvent.WaitOne(20000);
            return ret;
        }


        /// <summary>
        /// 加载未知用户的状态...
        /// </summary>
        /// <param name="json"></param>
        /// <param name="lstUser"></param>
        public void LoadUnKownUserStatus(JsonUserStatus json, List<string> lstUser)
        {
            // Null input leaves the table, the queue and the failure counter unchanged.
            if (json == null || lstUser == null || json.LstStatus == null)
            {
                return;
            }
            // An empty reply counts as a failure. On the third such reply (count above 2), polling
            // stops until AddUnkownStatusUser restarts it. The counter is only reset at the end of
            // this method when some requested users were left unreported.
            if (json.LstStatus.Count > 0)
            {
                //当前登录用户必需是在线的情况下才会处理用户状态变化...
                if (CurrentUserStatus().UserState != PlainObject.Enum.UserState.UserStateEnum_OffLine)
                {
                    // Only users reported with at least one resource are applied. Removing them
                    // from lstUser leaves behind the users the server did not report.
                    foreach (var item in json.LstStatus.Where(resoure => resoure.LstResources != null && resoure.LstResources.Count > 0))
                    {
                        lstUser.Remove(item.UserNo);
                        foreach (StatusResource res in item.LstResources)
                        {
                            // Turns the raw server status of each resource into the enum value
                            // that GetUserStatus folds.
                            res.UserState = UserStatus.GetUserStatus(res.UserStatus);
                        }
                        var oldStatus = GetStatusResource(item.UserNo);
                        if (oldStatus == null)
                        {
                            this.AddStatus(item);
                        }
                        else
                        {
                            // An existing entry gets the server's resource list as a whole,
                            // dropping any resource not in the reply.
                            oldStatus.LstResources = item.LstResources;
                        }
                        State newSatus = this.GetUserStatus(item.UserNo);
                        //发通知..
                        AppFacde.GetInstance().SendNotification("UnKownUserStatusChange", newSatus);
                        // Waits 50 ms between notifications, which spreads out the
                        // "UnKownUserStatusChange" messages.
                        System.Threading.Thread.Sleep(50);
                    }
                }
            }
            else
            {
                //没有取到..
                GetStatusFailedCount++;
                if (GetStatusFailedCount > 2)
                {
                    IsGetStatusWork = false;
                }
                return;
            }
            // Unreported users get their resources cleared, so they now fold to offline, and each
            // is announced. If the current user was offline at the earlier check, nothing was
            // removed from lstUser, so every requested user is cleared here.
            if (lstUser.Count > 0)
            {
                GetStatusFailedCount = 0;
                foreach (string no in lstUser)
                {
                    var item = this.GetStatusResource(no);
                    if (item != null)
                    {
                        item.LstResources = new List<StatusResource>();
                    }
                    State newSatus = this.GetUserStatus(no);
                    //发通知..
                    AppFacde.GetInstance().SendNotification("UnKownUserStatusChange", newSatus);
                    System.Threading.Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// 加载用户状态列表
        /// </summary>
        /// <param name="json"></param>
        public void LoadUserStatus(JsonUserStatus json)
        {
            // Builds a fresh list and keeps only users that have resources. Their raw statuses are
            // translated before the list replaces the table as a whole.
            List<UserStatusResource> lst = new List<UserStatusResource>();
            if (json?.LstStatus != null)
            {
                foreach (UserStatusResource item in json.LstStatus)
                {
                    if (item.LstResources != null && item.LstResources.Any())
                    {
                        //翻译状态
                        foreach (StatusResource res in item.LstResources)
                        {
                            res.UserState = UserStatus.GetUserStatus(res.UserStatus);
                        }
                        lst.Add(item);
                    }

                }
            }

            //当前登录用户设置为在线状态..
            if (!lst.Exists(m => m.UserNo == _strCurrentUserName))
            {
                UserStatusResource item = new UserStatusResource()
                {
                    UserNo = _strCurrentUserName,
                    LstResources = new List<StatusResource>()
                    {
                        new StatusResource()
                        {
                            Resource="Msg_PC",
                            UserState=UserState.UserStateEnum_Online
                        }
                    }
                };
                lst.Add(item);
            }
            lstStatus = lst;
        }
        #endregion

        #region 创建于获取

        private void AddStatus(UserStatusResource resource)
        {
            // All additions to the table go through this lock, as lookups do, so they never run at
            // the same time.
            lock (_lockObj)
            {
                lstStatus.Add(resource);
            }
        }
        private UserStatusResource GetStatusResource(string userNo)
        {
            lock (_lockObj)
            {
                return lstStatus.FirstOrDefault(m => m.UserNo == userNo);
            }
        }

        #endregion
    }

    /// <summary>
    /// Eagerly created single instance caching the user relations from the latest successful server
    /// reply.
    /// </summary>
    public class UserTypeIs2RelationCatche
    {
        static UserTypeIs2RelationCatche Thisobj = new UserTypeIs2RelationCatche();
        public static UserTypeIs2RelationCatche Instance
        {
            get
            {
                return Thisobj;
            }
        }

        List<string> listOrgs = new List<string>();
         
        /// <summary>
        /// Replaced whole by each successful reply to Add, never merged.
        /// </summary>
        List<Rel2> listUserRel = new List<Rel2>();

        /// <summary>
        /// Returns at once; the list is swapped in later, when the server callback runs. An empty
        /// or null input sends no request, and failures only log the status.
        /// </summary>
        public void Add(string[] usernos)
        {
            if (usernos == null || usernos.Length == 0)
            {
                return;
            }
            XMPPServerProxy.Instance.GetUserRelation(usernos, (arg) =>
            {
                if (arg.Status == PlainObject.Enum.IqReceiveStatus.IqReceiveStatus_Success)
                {
                    List<Rel2>  list_Rel = arg.UserState as List<Rel2>;
                    if (list_Rel != null)
                    {
                        listUserRel = list_Rel; 
                    }
                }
                else
                {
                    LogHelper.SaveLogInfo(GetType(), "GetUserRelation获取数据失败或者超时...status->" + arg.Status.ToString() + ", sendValue->" + arg.UserState?.ToString(), LogHelper.LogLevel.DEBUG);
                }

            });
            
        }
        /// <summary>
        /// 获取会话信息..
        /// </summary>
        /// <param name="usno"></param>
        /// <returns></returns>
        public List<Rel2> GetUserRel(string usno)
        {
            // Returns an empty list when the user has no cached relations.
            return listUserRel.FindAll(c => c.UserNo == usno);
        }

        public Rel2 GetRel(string usno, UserTypeEnum ustype, OrganizationTypeEnum orgtype)
        {
            // The code joins the two enum integers as decimal text, e.g. user type 2 and
            // organization type 1 give "21". Returns null when no relation of that user matches.
            string reltype = ((int)ustype).ToString() + ((int)orgtype).ToString();
            return listUserRel.Find(c=>c.RelationType==reltype && c.UserNo==usno);
        }

        private void GetUserRelation()
        {
        }
    }
}
