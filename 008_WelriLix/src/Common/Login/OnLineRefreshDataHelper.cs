/*
 * Refreshes client data after login: it registers the reply, record and notice proxies with the
 * application facade, and on background tasks pulls chat history, user presence, the organisation
 * tree and the group and discussion lists from the server. StartUpdateData loads history and then
 * calls StartOnlineGetData. StartLoadOnlineData calls StartOnlineGetData and then downloads
 * headers. Each task catches and logs its own exceptions, so the caller is never blocked or
 * faulted. After the group lists reload, any group held locally but missing from both server lists
 * is removed on a further background task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Messaging;
using WelriLix.agsXMPPNet.EventArg;
using WelriLix.ctrol;
using WelriLix.facd;
using WelriLix.mvc.Common.Header;
using WelriLix.mvc.proxys.GroupDir;
using WelriLix.PlainObject.Enum;
using WelriLix.PlainObject.XMPP.Json;
using WelriLix.PlainObject.XMPP.Json.ChatHistory;
using WelriLix.PlainObject.XMPP.Json.User;
using WelriLix.PlainObject.XMPP.Json.User.UserStatus;
using WelriLix.proxys;

namespace WelriLix.Common.Login
{
    public class OnLineRefreshDataHelper
    {
        /// <summary>
        /// 获取历史记录
        /// </summary>
        public static void GetHistory()
        {
            // Passes the proxy's existing UserState back to ChangeStatusOnly, so no new status is
            // chosen here; history loading starts only after this call returns.
            XMPPServerProxy.Instance.ChangeStatusOnly(XMPPServerProxy.Instance.UserState);
            LoadChatHistoryData();
        }
        /// <summary>
        /// 启动后台加载
        /// </summary>
        public static void StartUpdateData()
        {
            // The returned Task is discarded, so a failure is visible only through the log entry
            // written in the catch below.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // History runs first; if it throws, StartOnlineGetData is skipped for this
                    // run.
                    GetHistory();
                    StartOnlineGetData();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("更新数据失败", ex);
                }
            });
        }

        /// <summary>
        /// 设置快捷回复等代理
        /// </summary>
        public static void SetProgramProxy()
        {
            // Each proxy is registered under the same key it was constructed with; the notice
            // proxy supplies its own Key. The two reply proxies differ only by name, and so do the
            // two record proxies.
            var ps = new MessageReplyProxy("QuickReplyProxy");
            AppFacde.GetInstance().RegistProxy("QuickReplyProxy", ps);
            var ar = new MessageReplyProxy("AutoReplyProxy");
            AppFacde.GetInstance().RegistProxy("AutoReplyProxy", ar);

            var wm = new MessageRecordProxy("WhisperMessageRecord");
            AppFacde.GetInstance().RegistProxy("WhisperMessageRecord", wm);
            var hm = new MessageRecordProxy("GroupMessageRecord");
            AppFacde.GetInstance().RegistProxy("GroupMessageRecord", hm);
            var nm = new NoticeMessageProxy();
            AppFacde.GetInstance().RegistProxy(nm.Key, nm);
        }
        /// <summary>
        /// 启动加载在线用户信息
        /// </summary>
        public static void StartLoadOnlineData()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // If this throws, the header download is skipped, but the completion
                    // notifications in StartOnlineGetData's finally block are still sent.
                    StartOnlineGetData();
                    var header = new HeaderManage();
                    header.DownloadHeader();
                }
                catch (Exception ex)
                {
                    LogHelper.WriteLog("加载历史数据失败", ex);
                }
            });
        }


        /// <summary>
        /// Presence loads before the organisation tree so the tree can apply it. The finally block
        /// always sends _orgDataUpdateOk and OrganUpdateOk, even when a step throws, and the
        /// exception still propagates.
        /// </summary>
        public static void StartOnlineGetData()
        {
            try
            {
                LoadUserStatus();
                LoadOrgandata();
                // ToList captures the names now, before the reload below, rather than enumerating
                // them lazily afterwards.
                var oldGroupNames = GroupFactory.GetAllGroupNames().ToList();

                var allGroupNames = new List<string>();
                var listGroupNames = LoadGroupData();
                var discussGroupNames = LoadDiscussData();
                allGroupNames.AddRange(listGroupNames);
                allGroupNames.AddRange(discussGroupNames);

                // Example: old names {A, B, C}, groups {A}, discussions {C}; only B is removed.
                RemoveDeleteGroup(oldGroupNames, allGroupNames);
            }
            finally
            {
                AppFacde.GetInstance().SendNotification("_orgDataUpdateOk", null);
                Messenger.Default.Send(string.Empty, MessengerTokenEnum.OrganUpdateOk);
            }
        }

        private static void RemoveDeleteGroup(IEnumerable<string> oldGroupNames, IEnumerable<string> newGroupNames)
        {
            // Except is lazy and yields distinct names; it is enumerated once by Any and again
            // inside the task below.
            var deleteGroups = oldGroupNames.Except(newGroupNames);
            // No task is started when nothing was deleted.
            if (!deleteGroups.Any())
            {
                return;
            }
            Task.Factory.StartNew(() =>
            {
                foreach (var group in deleteGroups)
                {
                    GroupFactory.RemoveGroup(group);
                    // Pauses 10 ms between removals, so five deleted groups take at least 50 ms.
                    Thread.Sleep(10);
                }
            });
        }

        #region 加载群数据
        private static IEnumerable<string> LoadGroupData()
        {
            // Group and discussion results both pass through SetOnlineData, and the names it
            // returns feed the deletion comparison.
            var result = LoginSuccessCommand.GetGroupInfo();
            return GroupFactory.SetOnlineData(result);
        }

        private static IEnumerable<string> LoadDiscussData()
        {
            var result = LoginSuccessCommand.ReadDiscussInfo();
            return GroupFactory.SetOnlineData(result);
        }

        #endregion
        #region 加载组织数据
        /// <summary>
        /// 刷新组织数据
        /// </summary>
        public static void LoadOrgandata()
        {
            OrganDataHelper.RefreshOrganData(XMPPServerProxy.Instance.ReadOrganInfo());
            // The sender's name that a sent notice carries.
            XMPPServerProxy.Instance.GetLoginUser().UserNickName = UserProxy.Instance.CurrentUser.UserName;

            // Status and online count are recomputed after the tree is rebuilt. LoadUserStatus
            // also updates them after loading presence, so each StartOnlineGetData call updates
            // them twice.
            OrganizationDataProxy.Instance.UpdateUserStatus();
            OrganizationDataProxy.Instance.UpdateOnlineUserCount();
        }

        private static void LoadUserStatus()
        {
            Stopwatch sw = new Stopwatch();
            sw.Start();
            // An empty user array is passed. The returned list is loaded into UserStatusProxy
            // before the organisation counters are updated.
            JsonUserStatus statusList = UserStatusProxy.GetUserStatus(new string[0]);
            sw.Stop();
            UserStatusProxy.Instance.LoadUserStatus(statusList);
            OrganizationDataProxy.Instance.UpdateUserStatus();
            OrganizationDataProxy.Instance.UpdateOnlineUserCount();
        }
        #endregion
        #region 加载聊天历史记录数据
        /// <summary>
        /// 刷新聊天记录 
        /// 1.立刻发送IQ获取历史记录
        /// 2.获取所有在线群通过历史记录设置群名称
        /// </summary>
        private static void LoadChatHistoryData()
        {
            var cdata = GetChatHistoryData(XMPPServerProxy.Instance);
            LoginSuccessCommand.LoadChatHistory(cdata);
        }

        /// <summary>
        /// Gets the chat history data.
        /// </summary>
        /// <param name="xmpp">The XMPP.</param>
        /// <returns></returns>
        public static IEnumerable<JsonChatHistoryListInfo> GetChatHistoryData(XMPPServerProxy xmpp)
        {
            // Blocks for up to 5000 ms while the callback stores its result and signals the event.
            // If the wait times out, or UserState is not a List of history items, the as cast
            // yields null and an empty list is returned, so the result is never null.
            return (XmppTimeoutHelper.CheckTimeout((mEvent, args) =>
                                          {
                                              xmpp.GetChatHistoryList(arg =>
                                                                          {
                                                                              args.Args = arg;
                                                                              mEvent.Set();
                                                                          });
                                          }, 5000).UserState as List<JsonChatHistoryListInfo>) ?? new List<JsonChatHistoryListInfo>();
        }

        #endregion

    }
}
