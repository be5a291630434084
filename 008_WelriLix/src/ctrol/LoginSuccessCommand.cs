/*
 * Runs once the XMPP connection succeeds and turns it into a usable session. Execute applies the
 * skin and starts a background request for initial user data. That request's callback checks
 * server time, loads server addresses and then fetches organization, groups, discussions, user
 * status and chat history. Each fetch blocks on an AutoResetEvent for up to 40 seconds, and
 * nothing is applied until all five return non-null. Applied data goes into proxies kept in the
 * facade registry, with UI-bound lists set through DispatcherHelper.Invoke. Both load-failure
 * paths restore OffLineStatus.Normal, clear IsIncreUpdate, send "LoginTimeOut" and restart the
 * login countdown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WelriLix.Common;
using WelriLix.core;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.MvcModel;
using WelriLix.PlainObject.XMPP;
using WelriLix.PlainObject.XMPP.Json;
using WelriLix.proxys;
using WelriLix.Common.Receive;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.mvc.Common.ClassInfo;
using WelriLix.PlainObject.Login;
using WelriLix.PlainObject.XMPP.Json.User.UserStatus;
using WelriLix.Services;
using WelriLix.PlainObject.XMPP.Json.ChatHistory;
using System.Diagnostics;

using System.Windows.Threading;
using WelriLix.PlainObject;

namespace WelriLix.ctrol
{
    /// <summary>
    /// 登录成功后执行，初始化机构信息，初始化用户信息，初始化群信息，初始化讨论组等等
    /// </summary>
    public partial class LoginSuccessCommand : CommandBase
    {
        /// <summary>
        /// Points at the most recently constructed command; the constructor replaces whatever was
        /// stored before, so it always holds the newest one.
        /// </summary>
        static LoginSuccessCommand instance;
        /// <summary>
        /// Looked up afresh on each Execute and then used by the instance-level fetches
        /// (organization, project groups, chat history), so those must run after Execute.
        /// </summary>
        private WelriLix.proxys.XMPPServerProxy _xmpp;

        string _currentUser;
        public LoginSuccessCommand()
        {
            if (instance != null)
            {
                instance = null;
            }

            instance = this;
        }

        public override void Execute(INotification action)
        {
            // The proxy is found by its type name in the facade registry; a failed lookup leaves
            // _xmpp null and _currentUser unset.
            _xmpp = facde.GetProxy(typeof(WelriLix.proxys.XMPPServerProxy).Name) as WelriLix.proxys.XMPPServerProxy;
            if (_xmpp != null)
            {
                _currentUser = _xmpp.GetLoginUser()?.UserName;
            }

            LogHelper.SaveLogInfo(this.GetType(), "##60## XMPP  连接成功#### loginuser=" + _xmpp.GetLoginUser().UserName);

            // Created and registered only when missing, so repeated logins reuse the existing
            // status proxy.
            var statusProxy = facde.GetProxy("AppStatusManagerProxy") as AppStatusManagerProxy;
            if (statusProxy == null)
            {
                statusProxy = new AppStatusManagerProxy();
                facde.RegistProxy(statusProxy.Key, statusProxy);
            }
            // Marks an incremental load as running and holds back the database-update flag.
            // LoadCurrentProxyInfo resets both at its end (IsIncreUpdate false, DbUpdateTag true),
            // and the failure paths clear IsIncreUpdate.
            AppInitProxy.Instance.IsIncreUpdate = true;
            AppInitProxy.Instance.DbUpdateTag = false;

            // The skin is applied synchronously on the calling thread, before any data loading
            // starts.
            WelriLix.ctrol.ChangedSkinCommand command = new ChangedSkinCommand();
            command.Execute(AppInitProxy.Instance.Skin);

            // Data loading runs on a pool thread after a 50 ms pause, so Execute returns without
            // waiting for the server.
            Task.Factory.StartNew(() =>
            {
                Thread.Sleep(50);
                GetUserInitialData(_currentUser);
            });
        }
        #region 获取用户初始化数据(机构，群，讨论组，历史会话)
        private void GetUserInitialData(string currentuser)
        {
            // The server answers through this callback. On success arg.UserState carries a
            // UserInitDataModel; any other status is handled as a timeout or failure.
            _xmpp.GetUserInitialData((arg) =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    //检查服务器时间是否超时
                    var initModel = arg.UserState as UserInitDataModel;
                    // If the server-time check reports a timeout, the user is logged out and no
                    // further data is loaded.
                    if (CheckServerTimeOut(initModel))
                    {
                        XMPPServerProxy.Instance.LoginOut();
                        return;
                    }
                    // Server data is loaded before InitAddressInfo, which reads its addresses
                    // through AppInitProxy.GetServer, and before the second-stage fetch below.
                    AppInitProxy.Instance.LoadServerData(arg.UserState as UserInitDataModel);
                    InitAddressInfo();
                    LogHelper.SaveLogInfo(this.GetType(), "#102#,GetUserInitialData## _currentUser= " + _currentUser, LogHelper.LogLevel.Debug);

                    //#85# 客户端完成初始化数据读取,完成初始化数据库更新
                    GetUserInitialData();
                }
                else
                {
                    // Failure branch: status goes back to Normal, the incremental flag is cleared,
                    // LoginTimeOut is announced and the login countdown restarts.
                    // GetUserInitialData() repeats the same steps when the second stage fails.
                    LogHelper.SaveLogInfo(this.GetType(), "登录#2#,加载用户初始化数据 超时或者失败");
                    XMPPServerProxy.Instance.OffLineStatus = OffLineStatus.Normal;
                    AppInitProxy.Instance.IsIncreUpdate = false;
                    this.SendNotification("LoginTimeOut");
                    SetLoginReadTimeOut();
                }
            });
        }
        /// <summary>
        /// 检查服务器与本地时间相差是否超时
        /// </summary>
        private bool CheckServerTimeOut(UserInitDataModel initModel)
        {
            // Builds a request with no time and IsTimeout false. It fills Time from the
            // AddressList entry keyed 50 when that entry's Server text parses as a date, then
            // sends the request through the MvvmLight messenger. Send calls registered recipients
            // synchronously, so the returned IsTimeout is whatever a recipient set; with no
            // recipient it stays false. A null AddressList, no entry 50 or unparsable text all
            // leave Time null.
            var param = new AutoLoginTimeoutParam
            {
                Time = null,
                IsTimeout = false
            };
            if (initModel.AddressList != null)
            {
                var argModel = initModel.AddressList.FirstOrDefault(m => m.Key == 50);
                if (argModel != null)
                {
                    // TryParse overwrites this initial value even when parsing fails, which is why
                    // Time is assigned only inside the success branch.
                    DateTime time = DateTime.Now;
                    if (DateTime.TryParse(argModel.Server, out time))
                    {
                        param.Time = time;
                    }
                }
            }
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(param, MessengerTokenEnum.CheckAutoLoginTimeout);

            return param.IsTimeout;
        }
        /// <summary>
        /// 登录超时，重新启动登录倒计时
        /// </summary>
        private void SetLoginReadTimeOut()
        {
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(true, MessengerTokenEnum.LoginReadTimeOut);
        }
        /// <summary>
        /// 读取机构
        /// </summary>
        private JsonOrganizaion ReadOrganInfoNew()
        {
            // Blocking call on the XMPP proxy; a null result makes UserInitialData abort the
            // login.
            return _xmpp.ReadOrganInfo();
        }
        /// <summary>
        /// 将web service的地址信息应用到端菜单中
        /// </summary>
        private void InitAddressInfo()
        {
            // The file-transfer host and port come from the company code info; the three V8
            // addresses come from the server data loaded earlier. An exception while initializing
            // V8Service is logged at Info level and swallowed, so missing V8 addresses do not stop
            // the login.
            var setting = LocalSettingProxy.GetInstance();
            setting.FileTranslatePort = XMPPServerProxy.Instance.CompanyCodeInfo.OpenfireFilePort.ToString();
            setting.FileTranslateAddress = XMPPServerProxy.Instance.CompanyCodeInfo.LoginIp;
            try
            {
                WelriLix.Services.V8Service.Instance.Init(AppInitProxy.Instance.GetServer(AddressKeyEnum.V8_JUMP_PAGE, "跳转指定页面")
                    , AppInitProxy.Instance.GetServer(AddressKeyEnum.V8CenterMenuUrl, "v8应用中心菜单地址"), AppInitProxy.Instance.GetServer(AddressKeyEnum.ResourceUploadTool, "资源上传工具地址"));
            }
            catch (Exception)
            {
                LogHelper.SaveLogInfo(this.GetType(), "未配置V8地址信息", LogHelper.LogLevel.Info);
            }

        }

        #region 获取用户初始化数据(机构，群，讨论组，历史会话)
        private void GetUserInitialData()
        {
            // Runs on a pool thread because the fetches in UserInitialData each block for up to 40
            // seconds; only a true result moves on to LoadCurrentProxyInfo.
            Task.Factory.StartNew(() =>
            {
                //获取初始化数据
                if (UserInitialData())
                {
                    this.LoadCurrentProxyInfo();
                }
                else
                {

                    XMPPServerProxy.Instance.OffLineStatus = OffLineStatus.Normal;
                    AppInitProxy.Instance.IsIncreUpdate = false;
                    LogHelper.SaveLogInfo(this.GetType(), "#266#初始化数据获取超时，将导致登录失败。");
                    this.SendNotification("LoginTimeOut");
                    SetLoginReadTimeOut();
                }
            });
        }

        /// <summary>
        /// 获取用户初始化数据
        /// </summary>
        private bool UserInitialData()
        {
            // Fetches all five data sets first and returns false at the first null, so a partial
            // result is never applied. Only then are they applied, in the order organization,
            // groups, discussions, user status, chat history. An exception thrown here gives
            // false, but SetOrganInfo catches its own errors, so a failure while applying
            // organization data still returns true.
            try
            {
                LogHelper.SaveLogInfo(this.GetType(), "####143 初始化数据解析成功，开始读取组织机构####" + _currentUser);
                JsonOrganizaion organ = this.ReadOrganInfoNew();
                if (organ == null)
                {
                    LogHelper.SaveLogInfo(this.GetType(), "登录#3-1#失败,organ");
                    return false;
                }

                JsonUserGroup group = GetGroupInfo();
                if (group == null)
                {
                    LogHelper.SaveLogInfo(this.GetType(), "登录#3-1#失败,group");
                    return false;
                }
                JsonUserGroup discuss = ReadDiscussInfo();
                if (discuss == null)
                {
                    LogHelper.SaveLogInfo(this.GetType(), "登录#3-1#失败,discuss");
                    return false;
                }
                //用户状态
                JsonUserStatus json = UserStatusProxy.GetUserStatus();
                if (json == null)
                {
                    LogHelper.SaveLogInfo(this.GetType(), "登录#3-1#失败,GetUserStatus");
                    return false;
                }

                List<JsonChatHistoryListInfo> chatlist = GetChatHistoryList();
                if (chatlist == null)
                {
                    LogHelper.WriteLog("获取历史会话列表失败，GetChatHistoryList");
                    return false;
                }
                //读取完机构信息 #85#
                this.SetOrganInfo(organ);
                //读取完群信息
                this.SetGroupInfo(group);
                //读取完讨论组信息
                this.SetDiscussGroupInfo(discuss);

                //加载用户状态
                this.LoadUserStatus(json);
                //加载历史消息
                LoadChatHistory(chatlist);
                return true;
            }
            catch (Exception ee)
            {
                LogHelper.WriteLog("服务器读取信息/处理失败", ee);
                return false;
            }
        }
        /// <summary>
        /// 加载用户状态
        /// </summary>
        /// <param name="json"></param>
        private void LoadUserStatus(WelriLix.PlainObject.XMPP.Json.User.UserStatus.JsonUserStatus json)
        {
            UserStatusProxy.Instance.LoadUserStatus(json);
        }
        /// <summary>
        /// 加载最近会话
        /// </summary>
        /// <param name="chatHistoryInfos"></param>
        public static void LoadChatHistory(IEnumerable<JsonChatHistoryListInfo> chatHistoryInfos)
        {
            // Public and static so callers outside the login flow can also load recent
            // conversations; the work is done by the partial method LoadChatHistoryToCache.
            LoadChatHistoryToCache(chatHistoryInfos);
        }
        /// <summary>
        /// 保存机构数据
        /// </summary>
        private void SetOrganInfo(JsonOrganizaion organ)
        {
            // Trims every user name first, treating a null LstUser as empty. If no
            // OrganizationDataProxy is registered yet, this is a first load: the singleton is
            // registered, the full organization is built from the data, set on the UI thread, and
            // then users are loaded. Otherwise only update info is built: users are updated first,
            // and the organization is then set on the UI thread.
            OrganizationDataProxy organPx = null;

            UserProxy userPx = null;
            UpdateOrganDate organData = null;

            try
            {
                foreach (var item in organ.LstUser ?? new List<User>())
                {
                    if (item.UserName != null)
                    {
                        item.UserName = item.UserName.Trim();
                    }
                }
                organPx = facde.GetProxy("OrganizationDataProxy") as OrganizationDataProxy;
                if (organPx == null)
                {
                    organPx = OrganizationDataProxy.Instance;
                    facde.RegistProxy(organPx.Key, organPx);
                    userPx = UserProxy.Instance;
                    organData = organPx.LoadOrganFromDbNew(organ);
                    DispatcherHelper.Invoke(() =>
                    {
                        //首次登录其他用户，加载其他用户完成后加载自己的，明显偏快
                        organPx.SetOrganFromDb(organData);
                    });
                    //加载用户
                    userPx.LoadUserDb(organData.LstUser);
                }
                else
                {
                    userPx = UserProxy.Instance;
                    //UI线程使用的机构数据源
                    var updateOrganData = organPx.LoadOrganUpdateInfo(organ);
                    //加载增量更新的用户
                    userPx.LoadUpdateUserInfo(updateOrganData.LstUser);
                    DispatcherHelper.Invoke(() =>
                    {
                        organPx.SetOrganUpdateInfo(updateOrganData);
                    });
                }
                //代理管理里面的一个服务器时间,修改播报时间/自动回复时间用
                AppInitProxy.Instance.ServerTime = organPx.ServerTime;

                //初始登录时用于登录成功后加载聊天窗
                _xmpp.GetLoginUser().UserNickName = userPx.CurrentUser.UserName;
                // Runs after the organization proxy has been filled, since it reads
                // OrganizationUserRel from it.
                FindNoOrgUser();
            }
            catch (Exception ex)
            {
                // Errors are only logged here, so the caller does not learn that organization data
                // failed to apply.
                LogHelper.SaveLogInfo(this.GetType(), "登录失败#224,解析机构出错->" + ex.ToString());
            }
        }
        /// <summary>
        /// 例如媒体，单独存放一个集合关系，用于判断，类型是否为2的用户
        /// </summary>
        private void FindNoOrgUser()
        {
            // Collects the UserNo of each organization-user relation whose RelationType is not
            // "11" into UserTypeIs2RelationCatche. For relations typed "11", "2" and "3", the last
            // two users are added. Any exception is written to the console and the log and
            // otherwise ignored.
            try
            {
                var noOrgOrgRel = OrganizationDataProxy.Instance.OrganizationUserRel.Where(c => c.RelationType != "11");
                if (noOrgOrgRel != null)
                {
                    var noOrgUser = noOrgOrgRel.Select(p => p.UserNo);
                    if (noOrgUser != null)
                    {
                        UserTypeIs2RelationCatche.Instance.Add(noOrgUser.ToArray());
                    }
                }
            }
            catch (Exception ex)
            {

                Console.WriteLine("FindNoOrgUser::error#" + ex.ToString());
                LogHelper.SaveLogInfo(this.GetType(), "FindNoOrgUser出错->" + ex.ToString());
            }

        }
        /// <summary>
        ///获取群
        /// </summary>
        public static JsonUserGroup GetGroupInfo()
        {
            // Turns the callback-based group request into a blocking call: the callback stores the
            // result and signals the event, and the caller waits at most 40000 ms. Failure or
            // timeout returns null, and a reply arriving after the wait is not returned.
            // ReadDiscussInfo, ReadProjectInfo and GetChatHistoryList follow the same pattern.
            JsonUserGroup userGroup = null;
            AutoResetEvent mEvent = new AutoResetEvent(false);
            WelriLix.proxys.XMPPServerProxy.Instance.GetGroupInfo((arg) =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    userGroup = arg.UserState as JsonUserGroup;
                }
                else
                {
                    LogHelper.WriteLog("登录#5-1#,获取到群数据失败或者超时...");
                }
                mEvent.Set();
            });
            mEvent.WaitOne(40000);
            return userGroup;
        }
        /// <summary>
        /// 填充群
        /// </summary>
        private List<string> SetGroupInfo(JsonUserGroup group)
        {
            // Looks up or registers the proxy under "GroupDataProxy". LoadGroupInfo builds the
            // list on the calling thread and fills the ids of the user's own groups through ref;
            // only SetGroupListInfo runs on the UI thread. UserInitialData ignores the returned
            // ids.
            GroupProxy gpx = facde.GetProxy("GroupDataProxy") as GroupProxy;
            if (gpx == null)
            {
                gpx = new GroupProxy("GroupDataProxy");
                facde.RegistProxy(gpx.Key, gpx);
            }
            List<string> lstSelfGroupId = new List<string>();
            var lstGroup = gpx.LoadGroupInfo(group, ref lstSelfGroupId);
            DispatcherHelper.Invoke(() =>
            {
                gpx.SetGroupListInfo(lstGroup);
            });
            return lstSelfGroupId;
        }
        /// <summary>
        /// 填充项目组
        /// </summary>
        private List<string> SetProiectInfo(JsonUserGroup group)
        {
            // Same steps and same "GroupDataProxy" key as SetGroupInfo, so project groups loaded
            // here go into the same proxy as ordinary groups.
            GroupProxy gpx = facde.GetProxy("GroupDataProxy") as GroupProxy;
            if (gpx == null)
            {
                gpx = new GroupProxy("GroupDataProxy");
                facde.RegistProxy(gpx.Key, gpx);
            }
            List<string> lstSelfGroupId = new List<string>();
            var lstGroup = gpx.LoadGroupInfo(group, ref lstSelfGroupId);
            DispatcherHelper.Invoke(() =>
            {
                gpx.SetGroupListInfo(lstGroup);
            });
            return lstSelfGroupId;
        }
        public static JsonUserGroup ReadDiscussInfo()
        {
            // Static, like GetGroupInfo, so it uses XMPPServerProxy.Instance rather than _xmpp and
            // does not depend on Execute having run.
            JsonUserGroup userGroup = null;
            AutoResetEvent mEvent = new AutoResetEvent(false);

            XMPPServerProxy.Instance.GetDiscussInfo((arg) =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    userGroup = arg.UserState as JsonUserGroup;
                }
                else
                {
                    LogHelper.WriteLog("登录#7-3#,获取讨论组数据失败或者超时...status->" + arg.Status.ToString() + ", sendValue->" + arg.UserState?.ToString());
                }

                mEvent.Set();
            });
            mEvent.WaitOne(40000);
            return userGroup;
        }
        /// <summary>
        ///获取项目组
        /// </summary>
        private JsonUserGroup ReadProjectInfo()
        {
            // Uses the instance field _xmpp, so Execute must have run first.
            JsonUserGroup userGroup = null;
            AutoResetEvent mEvent = new AutoResetEvent(false);
            _xmpp.GetProjectGroupInfo((arg) =>
                {
                    if (arg.Status == IqReceiveStatus.Success)
                    {
                        userGroup = arg.UserState as JsonUserGroup;
                    }
                    else
                    {
                        LogHelper.SaveLogInfo(this.GetType(), "登录#7-3#,获取项目组数据失败或者超时...status->" + arg.Status.ToString() + ", sendValue->" + arg.UserState?.ToString());
                    }

                    mEvent.Set();
                });
            mEvent.WaitOne(40000);
            return userGroup;
        }
        /// <summary>
        /// 填充讨论组
        /// </summary>
        private List<string> SetDiscussGroupInfo(JsonUserGroup group)
        {
            // Uses its own "DiscussGroupDataProxy" key, which keeps discussions apart from the
            // groups set in SetGroupInfo.
            GroupProxy gpx = facde.GetProxy("DiscussGroupDataProxy") as GroupProxy;
            if (gpx == null)
            {
                gpx = new GroupProxy("DiscussGroupDataProxy");
                facde.RegistProxy(gpx.Key, gpx);
            }
            List<string> lstSelfGroupId = new List<string>();
            var lstGroup = gpx.LoadGroupInfo(group, ref lstSelfGroupId);
            DispatcherHelper.Invoke(() =>
            {
                gpx.SetGroupListInfo(lstGroup);
            });
            return lstSelfGroupId;
        }
        /// <summary>
        /// 加载当前需要的数据代理
        /// </summary>
        private void LoadCurrentProxyInfo()
        {
            // Registers the two message-record proxies and the two reply proxies only when they
            // are absent, so a repeated login reuses them. On the first load it closes the login
            // view, announces ORGDATA_INIT_OK and clears IsFirstLoad, so later runs take the
            // update branch. Only then does it start connection checks and the unknown-user status
            // request. Later runs announce ORGDATA_UPDATE_OK and send the OffLineMessageFormMsgxml
            // token. The steps after the try block run even if it throws.
            try
            {
                MessageRecordProxy mrpND = facde.GetProxy("WhisperMessageRecord") as MessageRecordProxy;
                if (mrpND == null)
                {
                    mrpND = new MessageRecordProxy("WhisperMessageRecord");
                    facde.RegistProxy("WhisperMessageRecord", mrpND);
                }

                MessageRecordProxy mrpND1 = facde.GetProxy("GroupMessageRecord") as MessageRecordProxy;
                if (mrpND1 == null)
                {
                    mrpND1 = new MessageRecordProxy("GroupMessageRecord");
                    facde.RegistProxy("GroupMessageRecord", mrpND1);
                }

                MessageReplyProxy mrpND2 = facde.GetProxy("AutoReplyProxy") as MessageReplyProxy;
                if (mrpND2 == null)
                {
                    mrpND2 = new MessageReplyProxy("AutoReplyProxy");
                    facde.RegistProxy("AutoReplyProxy", mrpND2);
                }

                MessageReplyProxy mrpND3 = facde.GetProxy("QuickReplyProxy") as MessageReplyProxy;
                if (mrpND3 == null)
                {
                    mrpND3 = new MessageReplyProxy("QuickReplyProxy");
                    facde.RegistProxy("QuickReplyProxy", mrpND3);
                }

                GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(true, MessengerTokenEnum.LoadLogin);
                WelriLix.proxys.XMPPServerProxy.Instance.IsStartLogin = false;

                if (AppInitProxy.Instance.IsFirstLoad)
                {
                    CloseLoginView();
                    this.SendNotification(LocalCmdType.ORGDATA_INIT_OK);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(string.Empty, MessengerTokenEnum.OrganInitOk);
                    AppInitProxy.Instance.IsFirstLoad = false;
                    //获取小于当前时间的未读后台信息
                    //当前程序完成后才能启动，否则过于紧凑，消息处理不过来
                    XMPPServerProxy.Instance.StartCheckConnect();
                    UserStatusProxy.Instance.GetUnkownUserStatus();
                }
                else
                {
                    SendNotification(LocalCmdType.ORGDATA_UPDATE_OK);
                    GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(string.Empty, MessengerTokenEnum.OffLineMessageFormMsgxml);
                }
                System.Threading.Thread.Sleep(10);
            }
            catch (Exception ex)
            {
                LogHelper.SaveLogInfo(this.GetType(), "登录失败401#,准备数据失败...error->" + ex.ToString());
            }

            // Whether or not preparation failed, status returns to Normal, DbUpdateTag is set,
            // IsIncreUpdate is cleared and the current user state is sent again.
            XMPPServerProxy.Instance.OffLineStatus = OffLineStatus.Normal;

            AppInitProxy.Instance.DbUpdateTag = true;
            AppInitProxy.Instance.IsIncreUpdate = false;
            XMPPServerProxy.Instance.ChangeStatusOnly(WelriLix.proxys.XMPPServerProxy.Instance.UserState);
        }

        /// <summary>
        /// 获取历史会话
        /// </summary>
        private List<JsonChatHistoryListInfo> GetChatHistoryList()
        {
            // On success, a missing or non-list UserState becomes an empty list, so only a failure
            // or timeout yields the null that makes UserInitialData abort.
            List<JsonChatHistoryListInfo> lstHistoryInfos = null;
            AutoResetEvent mEvent = new AutoResetEvent(false);

            _xmpp.GetChatHistoryList((arg) =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    lstHistoryInfos = arg.UserState as List<JsonChatHistoryListInfo> ?? new List<JsonChatHistoryListInfo>();
                }
                else
                {
                    LogHelper.WriteLog("获取会话历史列表失败:" + arg.Status.ToString() + " " + arg.UserState?.ToString());
                }
                mEvent.Set();
            });
            mEvent.WaitOne(40000);
            return lstHistoryInfos;
        }


        private void CloseLoginView()
        {
            // Sends the AutoCloseForgetPW token before CloseLoginView, both carrying true.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(true, MessengerTokenEnum.AutoCloseForgetPW);
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(true, MessengerTokenEnum.CloseLoginView);
        }

        #region 获取未读广播消息

        /// <summary>
        /// 获取ids 最近的未读广播
        /// </summary>
        /// <param name="ids">群组ids</param>
        /// <returns></returns>
        public static IEnumerable<JsonChatHistoryInfo> GetUnReadNoticeMessage(string ids)
        {
            // Unlike the other blocking fetches, this one starts from an empty list, so failure
            // and timeout also return an empty list and a caller cannot tell them from having no
            // unread notices. The ids string is passed to the server unchanged.
            List<JsonChatHistoryInfo> lstHistory = new List<JsonChatHistoryInfo>();
            AutoResetEvent mEvent = new AutoResetEvent(false);

            XMPPServerProxy.Instance.GetNoticeMessageForIds(ids, (arg) =>
            {
                if (arg.Status == IqReceiveStatus.Success)
                {
                    lstHistory = arg.UserState as List<JsonChatHistoryInfo> ?? new List<JsonChatHistoryInfo>();
                }
                else
                {
                    LogHelper.WriteLog("获取未读广播消息失败:" + arg.Status.ToString() + " " + arg.UserState?.ToString());
                }
                mEvent.Set();
            });
            mEvent.WaitOne(40000);
            return lstHistory;
        }
        #endregion

        #endregion
        #endregion

        /// <summary>
        /// 把最近会话载入消息缓存（实现在 LoginSuccessCommand.Chat.cs）
        /// </summary>
        static partial void LoadChatHistoryToCache(IEnumerable<JsonChatHistoryListInfo> chatHistoryInfos);
    }
}
